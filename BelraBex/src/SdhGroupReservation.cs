/*
 * Reads and updates group reservations: SdReservations rows tied together by Group_ReservationID,
 * whose master row is the one where ReservationID equals Group_ReservationID. The methods that
 * query SdReservations directly each take a connection from SBase.Utils.newConnection and build
 * their SQL as strings. They rethrow any failure as a new Exception that carries the original as
 * inner exception. The bulk updaters touch only IsActive rows and may add SdlActivityLog entries,
 * and some then refresh availability through updateGroupAvail. The workflow methods load
 * SdhReservation objects, change and save them, and move transactions between members with
 * TransferResTrans, SdhTransaction and doAllocation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Drawing;
using System.Threading.Tasks;


namespace BelraBex
{
    /// <summary>
    /// Holds no fields and every method is static, so each call works directly against the database
    /// and the shared SdlCache state; the empty public constructor creates an instance that carries
    /// nothing.
    /// </summary>
    public class SdhGroupReservation
    {
        #region Constructors

        public SdhGroupReservation()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the product, the 24-hour flag and the start and end time strings of reservation
        /// resID into the caller's ref variables. When no row matches, the variables keep whatever
        /// the caller passed in, so callers should seed them with defaults. Failures, including a
        /// NULL Is24Hours that GetBoolean cannot read, surface as an exception wrapping the
        /// original.
        /// </summary>
        public static void GetGroupResDetails(int resID, ref int productID, ref bool is24Hours, ref string startTime, ref string endTime)
        {
            // The connection is created before the try so the catch block can still close it if
            // Open or the query fails.
            SqlConnection conn = SBase.Utils.newConnection();
            try
            {
                string query = "SELECT ProductID,Is24Hours,StartTime,EndTime FROM SdReservations WHERE ReservationID=" + resID.ToString();
                conn.Open();
                SqlCommand cmd = new SqlCommand(query, conn);
                SqlDataReader rdr = cmd.ExecuteReader();

                // ReservationID is matched exactly, so this loop normally runs once; if it ran
                // more than once, the last row's values would win.
                while (rdr.Read())
                {
                    productID = SBase.Utils.SQLGetId(rdr, 0);
                    is24Hours = rdr.GetBoolean(1);
                    startTime = SBase.Utils.SQLGetString(rdr, 2);
                    endTime = SBase.Utils.SQLGetString(rdr, 3);
                }
                rdr.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                // The caller sees a fixed message, and the database error stays available as the
                // inner exception.
                throw new Exception("Could not load the reservation details", ex);
            }
        }

        #region Group Details

        /// <summary>
        /// Returns the active reservations of one group in the active venue as loaded
        /// SdhReservation objects, through SdhReservation.LoadReservations. Both a non-positive
        /// folio and an empty result give null rather than an empty list, so every caller has to
        /// null-check, as MakeMasterRoom and doAllocation do.
        /// </summary>
        public static List<SdhReservation> GetGroupResers(int pGroupReservationFolio) // Gets all the Reservations with the same Group Reservation Folio.
        {
            if (pGroupReservationFolio <= 0)
            {
                return null;
            }

            List<SdhReservation> reservationList = new List<SdhReservation>();

            try
            {
                // The filter also restricts to SdlCache.ActiveVenue, so members of the same group
                // stored under another venue are not returned.
                reservationList = (new SdhReservation()).LoadReservations(" WHERE Group_ReservationID=" + pGroupReservationFolio.ToString() +
                            " AND VenueID=" + SdlCache.ActiveVenue.VenueID.ToString() +
                            " AND IsActive=" + SBase.Utils.SQLBoolean(true));
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load the GroupResers", ex);
            }

            // An empty result is turned into null here so that the two no-data cases look the same
            // to callers.
            if (reservationList.Count > 0)
            {
                return reservationList;
            }

            return null;
        }

        /// <summary>
        /// Writes the same ChargeMaster value to every active row of the group, master row
        /// included, and returns true when at least one row changed. doAllocation calls it as its
        /// final step, with the master reservation's own ChargeMaster value.
        /// </summary>
        public static bool ChangeGroupAllocation(int groupResID, bool pChargeMaster) // Updates "ChargeMaster" in All the rows of this group.
        {
            bool retVal = false;
            SqlConnection conn = SBase.Utils.newConnection();
            try
            {
                // Only IsActive rows are matched, so inactive rows of the group keep their
                // previous ChargeMaster value.
                string query = "UPDATE SdReservations SET ChargeMaster=" + SBase.Utils.SQLBoolean(pChargeMaster) +
                " WHERE Group_ReservationID=" + groupResID.ToString() + " AND IsActive=" + SBase.Utils.SQLBoolean(true);

                conn.Open();
                retVal = new SqlCommand(query, conn).ExecuteNonQuery() > 0;
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not change allocation for this group", ex);
            }

            return retVal;
        }

        /// <summary>
        /// Sets GroupName on every active member row. The value passes through Tables.SQLString,
        /// together with the table and column names, before it is placed in the statement. An
        /// activity entry is written only when at least one row was updated and pActiveUserID is
        /// not the default -1; any other value, including 0, is logged.
        /// </summary>
        public static bool ChangeGroupName(int groupResID, string groupName, int pActiveUserID = -1) // Updates GroupName in All the rows of this group.
        {
            bool retVal = false;
            SqlConnection conn = SBase.Utils.newConnection();
            try
            {
                string query = "UPDATE SdReservations SET GroupName=" + Tables.SQLString("SdReservations", "GroupName", groupName, true) +
                " WHERE Group_ReservationID=" + groupResID.ToString() + " AND IsActive=" + SBase.Utils.SQLBoolean(true);

                conn.Open();
                retVal = new SqlCommand(query, conn).ExecuteNonQuery() > 0;
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not change name for this group", ex);
            }

            if (retVal == true)
            {
                if (pActiveUserID != -1)
                { SdlActivityLog.AddGroupActivity("User changed the group name to '" + groupName + "'", Enums.ActivityCategory.Reservation, groupResID, pActiveUserID); }
            }

            return retVal;
        }

        /// <summary>
        /// Stores a fore colour and a back colour on every active member as six separate byte
        /// channels plus the SpecialColor flag. Only R, G and B are written, so alpha is dropped: a
        /// back colour of Color.FromArgb(200, 30, 30) becomes ColBackR=200, ColBackG=30,
        /// ColBackB=30. No activity entry is written for colour changes.
        /// </summary>
        public static bool ChangeGroupColor(int groupResID, bool specialColor, Color foreColor, Color backColor) // Updates ColForeR, Etc in All the rows of this group.
        {
            bool retVal = false;
            SqlConnection conn = SBase.Utils.newConnection();
            try
            {
                string query = "UPDATE SdReservations SET SpecialColor=" + SBase.Utils.SQLBoolean(specialColor) +
                ",ColForeR=" + foreColor.R.ToString() + ",ColForeG=" + foreColor.G.ToString() + ",ColForeB=" + foreColor.B.ToString() +
                ",ColBackR=" + backColor.R.ToString() + ",ColBackG=" + backColor.G.ToString() + ",ColBackB=" + backColor.B.ToString() +
                " WHERE Group_ReservationID=" + groupResID.ToString() + " AND IsActive=" + SBase.Utils.SQLBoolean(true);

                conn.Open();
                retVal = new SqlCommand(query, conn).ExecuteNonQuery() > 0;
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not change name for this group", ex);
            }

            return retVal;
        }

        /// <summary>
        /// Sets Voucher on every active member, formatting the value through Tables.SQLString. The
        /// new voucher text is logged for the group when rows changed and a user ID other than -1
        /// was given.
        /// </summary>
        public static bool ChangeGroupVoucher(int groupResID, string pVoucher, int pActiveUserID = -1) // Updates Voucher of All the rows of this group.
        {
            bool retVal = false;
            SqlConnection conn = SBase.Utils.newConnection();
            try
            {
                string query = "UPDATE SdReservations SET Voucher=" + Tables.SQLString("SdReservations", "Voucher", pVoucher, true) +
                " WHERE Group_ReservationID=" + groupResID.ToString() + " AND IsActive=" + SBase.Utils.SQLBoolean(true);

                conn.Open();
                retVal = new SqlCommand(query, conn).ExecuteNonQuery() > 0;
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not change voucher for this group", ex);
            }

            if (retVal == true)
            {
                if (pActiveUserID != -1)
                { SdlActivityLog.AddGroupActivity("User changed the group voucher to '" + pVoucher + "'", Enums.ActivityCategory.Reservation, groupResID, pActiveUserID); }
            }

            return retVal;
        }

        /// <summary>
        /// Follows the same pattern as ChangeGroupVoucher, but for Remarks. The log entry records
        /// only that the remarks changed, not their new text.
        /// </summary>
        public static bool ChangeGroupRemarks(int groupResID, string pRemarks, int pActiveUserID = -1) // Updates Remarks of All the rows of this group.
        {
            bool retVal = false;
            SqlConnection conn = SBase.Utils.newConnection();
            try
            {
                string query = "UPDATE SdReservations SET Remarks=" + Tables.SQLString("SdReservations", "Remarks", pRemarks, true) +
                " WHERE Group_ReservationID=" + groupResID.ToString() + " AND IsActive=" + SBase.Utils.SQLBoolean(true);

                conn.Open();
                retVal = new SqlCommand(query, conn).ExecuteNonQuery() > 0;
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not change voucher for this group", ex);
            }

            if (retVal == true)
            {
                if (pActiveUserID != -1)
                { SdlActivityLog.AddGroupActivity("User changed the group reservation remarks.", Enums.ActivityCategory.Reservation, groupResID, pActiveUserID); }
            }

            return retVal;
        }

        /// <summary>
        /// Sets the column named by pField to pVal on every active member except pResID, and
        /// pChange also sets AgentAsked. Setting RateNameID to any value other than 1 also clears
        /// CustomRateID on those rows and deletes the SdCustomRates records they pointed to.
        /// Afterwards availability is refreshed for the whole group and the change is logged
        /// through doActivityLog.
        /// </summary>
        public static bool ChangeGroupVals(int pResID, int pGroupResID, string pField, int pVal, bool pChange, int pActiveUserID = -1) //Updates given Field, Value in All the rows of this group.
        {
            bool retVal = false;
            string sqlQuery;
            int curRateNameID;
            string strWhere;
            List<int> customRatesIDs;

            SqlCommand sqlCommand;
            SqlDataReader sdrReader;

            // -1 means the previous rate name is unknown; it stays so when no positive group ID is
            // given.
            curRateNameID = -1;

            customRatesIDs = new List<int>();

            if (pGroupResID > 0)
            {
                // Fetched before the UPDATE runs, so doActivityLog can name the rate the group had
                // before the change.
                curRateNameID = SdhReservation.GetRateNameID(pGroupResID);
            }

            SqlConnection conn = SBase.Utils.newConnection();
            try
            {
                // The same filter serves the SELECT of old custom rate IDs and the UPDATE, so the
                // IDs collected come from the rows about to be cleared.
                strWhere = " WHERE SdReservations.Group_ReservationID=" + pGroupResID.ToString() + " AND SdReservations.ReservationID<>" + pResID.ToString() +
                " AND SdReservations.IsActive=" + SBase.Utils.SQLBoolean(true);

                conn.Open();
                // The field name is compared trimmed and upper-cased, so any casing of RateNameID
                // takes this path. The old CustomRateID values must be read now, because the
                // UPDATE below sets them to NULL.
                if ((pField.Trim().ToUpper() == "RATENAMEID") && pVal != 1) //CustomRate
                {
                    sqlQuery = "SELECT SdReservations.CustomRateID FROM SdReservations " + strWhere;
                    sqlCommand = new SqlCommand(sqlQuery, conn);
                    sdrReader = sqlCommand.ExecuteReader();

                    while (sdrReader.Read())
                    {
                        customRatesIDs.Add(SBase.Utils.SQLGetId(sdrReader, 0));
                    }
                    sdrReader.Close();
                }
                // pField is placed in the statement as a column name, so it must be an existing
                // SdReservations column; pVal is formatted by SQLSetIdStr.
                sqlQuery = "UPDATE SdReservations SET " + pField + "=" + SBase.Utils.SQLSetIdStr(pVal);
                if (pChange)
                {
                    sqlQuery += ",SdReservations.AgentAsked=" + SBase.Utils.SQLBoolean(true);
                }

                if ((pField.Trim().ToUpper() == "RATENAMEID") && pVal != 1) //CustomRate
                {
                    // The custom rate column is cleared in the same UPDATE that changes the rate
                    // name, so no row keeps a custom rate ID whose record is deleted below.
                    sqlQuery += ",SdReservations.CustomRateID=@CustomRateID";
                }

                sqlQuery += strWhere;                
                sqlCommand = new SqlCommand(sqlQuery, conn);

                if ((pField.Trim().ToUpper() == "RATENAMEID") && pVal != 1) //CustomRate
                {
                    // The parameter is bound to DBNull.Value, so SQL NULL is written rather than a
                    // number.
                    sqlCommand.Parameters.Add("@CustomRateID", SqlDbType.Int).Value = DBNull.Value;
                }
                
                // True when at least one other member row changed; a group whose only active row
                // is pResID gives false, although nothing failed.
                retVal = sqlCommand.ExecuteNonQuery() > 0;

                if ((pField.Trim().ToUpper() == "RATENAMEID") && (pVal != 1))
                {
                    //delete old CustomRate records
                    strWhere = "";
                    if (customRatesIDs.Count > 0)
                    {
                        foreach (int ccRateID in customRatesIDs)
                        {
                            if (ccRateID > 0)
                            {
                                // Each positive ID adds one OR term, and non-positive IDs are
                                // skipped. For collected IDs 12, 0 and 7 the text becomes '
                                // (CustomRateID=12) OR (CustomRateID=7) OR'.
                                strWhere = strWhere + " (CustomRateID=" + ccRateID.ToString() + ") OR";
                            }
                        }
                        if (!string.IsNullOrEmpty(strWhere) || strWhere.Length > 2)
                        {
                            // Cutting the last two characters removes the trailing OR, giving
                            // 'DELETE FROM SdCustomRates WHERE (CustomRateID=12) OR
                            // (CustomRateID=7) '. When every ID was non-positive the text stays
                            // empty and no DELETE runs.
                            strWhere = strWhere.Substring(0, strWhere.Length - 2);
                            sqlQuery = "DELETE FROM SdCustomRates WHERE" + strWhere;
                            sqlCommand = new SqlCommand(sqlQuery, conn);
                            sqlCommand.ExecuteNonQuery();
                        }
                    }
                }
                conn.Close();

                // Runs after the UPDATE has taken effect and the connection is closed, so
                // availability is re-sent for all active members, pResID included, once the change
                // is in place.
                updateGroupAvail(pGroupResID);
                doActivityLog(pField, pVal, pActiveUserID, pGroupResID, curRateNameID);
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not change details for this group", ex);
            }

            return retVal;
        }

        /// <summary>
        /// Turns a column name and a new ID into a readable group activity entry, looking up
        /// display text for the ID such as an account name, rate name or status description.
        /// Nothing is written unless pActiveUserID is positive, so both -1 and 0 skip logging. Only
        /// the RateNameID case uses pOldGroupRateNameID. The case labels are case-sensitive;
        /// SaveGroupDetailsToMembers passes exactly these spellings.
        /// </summary>
        private static void doActivityLog(string pField, int pVal, int pActiveUserID, int pGroupResID, int pOldGroupRateNameID)
        {
            if (pActiveUserID > 0)
            {
                string activity = string.Empty;
                switch (pField)
                {
                    case "IntTourOperatorID":
                        {
                            activity = "User changed the groups international tour operator to '" + SdlAccount.GetName(pVal) + "'";
                            break;
                        }
                    case "RateNameID":
                        {
                            // Both rate names are looked up here; when ChangeGroupVals had no
                            // group ID, the old ID is -1 and its text is whatever GetRateName
                            // returns for -1.
                            activity = "User changed group rate from '" + SdhRateNames.GetRateName(pOldGroupRateNameID) + "' to '" + SdhRateNames.GetRateName(pVal) + "'";
                            break;
                        }
                    case "ReservationStatusID":
                        {
                            activity = "User changed group reservation status to '" + SdlReservationStatuses.getStatus(pVal).Description + "'";
                            break;
                        }
                    case "ReservationTypeID":
                        {
                            activity = "User changed group reservation type to '" + SdlReservationTypes.GetType(pVal).Description + "'";
                            break;
                        }
                    case "ReservationReasonID":
                        {
                            activity = "User changed group reservation reason to '" + SdlReservationReasons.GetResReasonDescription(pVal) + "'";
                            break;
                        }
                    case "ReferalID":
                        {
                            activity = "User changed group reservation business source to '" + SdlReferals.getName(pVal) + "'";
                            break;
                        }
                    case "Other_AccountID":
                        {
                            activity = "User changed group booked by to '" + SdlAccount.GetName(pVal) + "'";
                            break;
                        }
                    case "Account_ContactID":
                        {
                            activity = "User changed group booked by contact person to '" + SdlContact.GetNameSurname(pVal) + "'";
                            break;
                        }
                    case "Agent_AccountID":
                        {
                            activity = "User changed group pay by to '" + SdlAccount.GetName(pVal) + "'";
                            break;
                        }
                    case "Payment_ContactID":
                        {
                            activity = "User changed group pay by contact to '" + SdlContact.GetNameSurname(pVal) + "'";
                            break;
                        }
                    // Any other column name leaves activity empty, and the AddGroupActivity call
                    // below still runs with that empty text.
                    default:
                        break;
                }

                SdlActivityLog.AddGroupActivity(activity, Enums.ActivityCategory.Reservation, pGroupResID, pActiveUserID);
            }
        }

        /// <summary>
        /// Re-sends availability for every active member of the group, with one
        /// SRSInterface.AddAvail call per reservation ID. A non-positive group ID yields an empty
        /// list from GetResersFromGroupID, so nothing is sent.
        /// </summary>
        private static void updateGroupAvail(int pGroupResID)
        {
            List<int> resIDs = GetResersFromGroupID(pGroupResID);
            foreach (int resid in resIDs)
            {
                SRSInterface.AddAvail(resid);
            }
        }

        /// <summary>
        /// Lists only master rows (ReservationID equals Group_ReservationID) that are active, not
        /// checked out and arriving on or after the given day. Results are ordered by arrival date,
        /// then group name. An empty list, never null, is returned when nothing matches.
        /// </summary>
        public static List<Structs.GroupInfo> LoadGroups(DateTime pDateArrive)
        {
            SqlDataReader rdr;
            Structs.GroupInfo info;

            List<Structs.GroupInfo> ginfo = new List<Structs.GroupInfo>();
            SqlConnection conn = SBase.Utils.newConnection();

            try
            {
                SqlCommand sel = new SqlCommand(
                "SELECT Group_ReservationID,GroupName,DateArrival,DateDepart FROM SdReservations WHERE ReservationID=Group_ReservationID AND IsActive=" +
                    SBase.Utils.SQLBoolean(true) + " AND ReservationStatusID<>" + SBase.enumReservationStatus.CheckedOutCode.ToString() + " AND DateArrival >= @DateArrive ORDER BY DateArrival, GroupName", conn);

                conn.Open();

                // Only the date part is bound, so a call at 15:30 still includes groups arriving
                // earlier on the same day.
                sel.Parameters.Add("@DateArrive", SqlDbType.DateTime).Value = pDateArrive.Date;

                rdr = sel.ExecuteReader();

                while (rdr.Read())
                {
                    // Each row starts from the initGroupInfo defaults, and all four fields are
                    // then overwritten; GetDateTime needs both date columns to be non-NULL.
                    info = initGroupInfo();
                    info.mGroupReservationID = SBase.Utils.SQLGetId(rdr, 0);
                    info.mGroupName = SBase.Utils.SQLGetString(rdr, 1);
                    info.mArrivalDate = rdr.GetDateTime(2);
                    info.mDepartureDate = rdr.GetDateTime(3);
                    ginfo.Add(info);
                }
                rdr.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not load all groups", ex);
            }
            return ginfo;
        }

        /// <summary>
        /// Copies the no-show flag to the other active members of the group, leaving resID itself
        /// to the caller, then refreshes availability for the whole group. Non-positive IDs return
        /// false at once, without touching the database. The result is true only when some other
        /// member row changed.
        /// </summary>
        public static bool ChangeGroupNoShow(int resID, int groupResID, bool isNoShow)
        {
            bool retVal = false;

            if (resID <= 0)
            { return false; }
            if (groupResID <= 0)
            { return false; }

            SqlConnection conn = SBase.Utils.newConnection();
            try
            {


                string sqlQuery = "UPDATE SdReservations SET NoShow=" + SBase.Utils.SQLBoolean(isNoShow) +
                " WHERE Group_ReservationID=" + groupResID.ToString() +
                " AND ReservationID<>" + resID.ToString() + " AND IsActive=" + SBase.Utils.SQLBoolean(true);
                conn.Open();
                retVal = new SqlCommand(sqlQuery, conn).ExecuteNonQuery() > 0;
                conn.Close();

                // Availability is refreshed even when no row changed, because updateGroupAvail
                // walks all active members.
                updateGroupAvail(groupResID);

            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not change details for this group", ex);
            }
            return retVal;

        }

        /// <summary>
        /// Sets IsTentative on active members, with the scope chosen by pStatusChanged. When it is
        /// false, every active member that is not checked out or cancelled changes. When it is
        /// true, only members whose status equals resID's current status change. resID itself is
        /// included in both modes, and availability is not refreshed here.
        /// </summary>
        public static bool ChangeGroupTentative(int resID, int groupResID, bool isTentative, bool pStatusChanged)
        {
            bool retVal = false;
            string strQuery;

            SqlConnection conn = SBase.Utils.newConnection();
            try
            {
                strQuery = "UPDATE SdReservations SET IsTentative=" + SBase.Utils.SQLBoolean(isTentative) +
                           " WHERE Group_ReservationID=" + groupResID.ToString() +
                           " AND IsActive=" + SBase.Utils.SQLBoolean(true);

                if (!pStatusChanged)
                {
                    strQuery = strQuery + " AND ReservationStatusID != " + SBase.enumReservationStatus.CheckedOutCode.ToString() + " AND ReservationStatusID != " + SBase.enumReservationStatus.CancelledResCode.ToString();
                }
                else
                {
                    // The subquery reads resID's status with the NOLOCK table hint, so it does not
                    // wait for locks other transactions hold on that row.
                    strQuery = strQuery + " AND ReservationStatusID = (SELECT ReservationStatusID FROM SdReservations (NOLOCK) WHERE ReservationID = " + resID.ToString() + ")";
                }

                conn.Open();
                retVal = new SqlCommand(strQuery, conn).ExecuteNonQuery() > 0;
                conn.Close();

            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not change details for this group", ex);
            }
            return retVal;

        }

        /// <summary>
        /// Reads Is24Hours from the row whose ReservationID is groupResID, which is the group's
        /// master row. Returns true when no row exists or the column is NULL. It also runs
        /// updateGroupAvail for the group after the read, so each call re-sends availability for
        /// every active member.
        /// </summary>
        public static bool GroupIs24Hours(int groupResID)
        {
            bool retval = true;
            object val = null;
            string query = "";

            SqlConnection conn = SBase.Utils.newConnection();
            try
            {
                query = "SELECT Is24Hours FROM SdReservations WHERE ReservationID=" + groupResID.ToString();
                SqlCommand cmd = new SqlCommand(query, conn);

                conn.Open();
                val = cmd.ExecuteScalar();
                // ExecuteScalar returns null when the query yields no row and DBNull.Value when
                // the column is NULL; both keep the default of true.
                if (val != DBNull.Value && val != null)
                {
                    retval = (bool)val;
                }
                conn.Close();

                updateGroupAvail(groupResID);

            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not get 24 Hour value", ex);
            }

            return retval;
        }

        /// <summary>
        /// Collects the IDs of every reservation booked under one web group GUID, matching
        /// WebGroupGUIDno against the GUID's default hyphenated text form. Inactive rows are not
        /// filtered out, and an empty list is returned when nothing matches.
        /// </summary>
        public static List<int> GetResersFromGroupGUID(Guid bookGUID)
        {
            List<int> retVal = new List<int>();
            SqlDataReader rdr;
            SqlConnection conn = SBase.Utils.newConnection();
            try
            {
                string query = "SELECT ReservationID FROM SdReservations WHERE WebGroupGUIDno='" + bookGUID.ToString() + "'";
                conn.Open();
                SqlCommand cmd = new SqlCommand(query, conn);
                rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    retVal.Add(rdr.GetInt32(0));
                }
                rdr.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                // The message is copied unchanged, and the original exception is kept as the inner
                // exception.
                throw new Exception(ex.Message, ex);
            }
            return retVal;
        }

        /// <summary>
        /// Returns the IDs of the group's active members. A non-positive ID or no matches gives an
        /// empty list, never null, which lets updateGroupAvail loop without a null check.
        /// </summary>
        public static List<int> GetResersFromGroupID(int pGroupResID)
        {
            List<int> retVal = new List<int>();
            if (pGroupResID <= 0)
            {
                return retVal;
            }

            SqlConnection conn = SBase.Utils.newConnection();
            try
            {
                string query = "SELECT ReservationID FROM SdReservations WHERE Group_ReservationID=" + pGroupResID.ToString() + " AND IsActive=" + SBase.Utils.SQLBoolean(true);
                conn.Open();

                // The using blocks dispose the command and the reader even when reading fails; the
                // connection is closed separately on both paths.
                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    using (SqlDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            retVal.Add(SBase.Utils.SQLGetId(rdr, 0));
                        }
                    }
                }
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception(ex.Message, ex);
            }
            return retVal;
        }

        /// <summary>
        /// Returns one ProductID per active member of the group in the active venue, so two members
        /// on the same product give a duplicate entry and Count equals the number of members. It
        /// returns null, not an empty list, when CountRows finds no such rows. RemoveFromGroup and
        /// NoShowRemoveFromGroup use Count &gt; 1 to spot a master row that still has other
        /// members.
        /// </summary>
        public static List<int> GetGroupProducts(int groupResID)
        {
            string query;

            SqlCommand cmd;
            SqlDataReader rdr;
            List<int> retVal = null;
            SqlConnection conn = SBase.Utils.newConnection();
            try
            {
                // query first holds only the WHERE clause for CountRows and is then reused for the
                // full SELECT, with the same three conditions.
                query = "WHERE Group_ReservationID=" + groupResID.ToString() +
                 " AND VenueID=" + SdlCache.ActiveVenue.VenueID.ToString() + " AND IsActive=" + SBase.Utils.SQLBoolean(true);

                // When CountRows reports zero, this method's own connection is never opened and
                // null is returned.
                if (SBase.Utils.CountRows("SdReservations", query) > 0)
                {
                    int retcount = 0;
                    retVal = new List<int>();

                    query = "SELECT ProductID FROM SdReservations WHERE Group_ReservationID=" + groupResID.ToString() +
                    " AND VenueID=" + SdlCache.ActiveVenue.VenueID.ToString() + " AND IsActive=" + SBase.Utils.SQLBoolean(true);

                    cmd = new SqlCommand(query, conn);
                    conn.Open();
                    rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        retVal.Add(SBase.Utils.SQLGetId(rdr, 0));
                        retcount++;
                    }
                    rdr.Close();
                    // Closes through the command's Connection property, which is the same object
                    // as conn.
                    cmd.Connection.Close();
                }
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not load group products", ex);
            }

            return retVal;
        }

        /// <summary>
        /// Points one reservation at a group folio by rewriting its Group_ReservationID. The row is
        /// matched by ID alone, whether it is active or not. GroupName, ChargeMaster and
        /// availability are left unchanged, and nothing is logged.
        /// </summary>
        public static void ChangeGroupFolio(int pResID, int pGroupFolioID)
        {
            SqlConnection conn = SBase.Utils.newConnection();
            try
            {
                SqlCommand cmd = new SqlCommand("UPDATE SdReservations SET Group_ReservationID=" + SBase.Utils.SQLSetIdStr(pGroupFolioID) +
                  " WHERE ReservationID=" + pResID.ToString(), conn);
                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();

            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not change the reservation details", ex);
            }
        }

        /// <summary>
        /// Applies statusID to each reservation in groupList, logging each change before its Save.
        /// Due in, stayover and cancelled are applied to every reservation, even ones already in
        /// that status. Checked in is applied only where no other reservation is checked in on the
        /// same product; the others are listed in the returned text and success becomes false.
        /// Checked out skips reservations already checked out. Any other status, or a null list,
        /// changes nothing and leaves success true.
        /// </summary>
        public static string ChangeGroupStatus(int statusID, ref List<SdhReservation> groupList, out bool success, int pActiveUserID)
        {
            // The header is always returned, even when every reservation succeeded, so callers
            // should read success rather than test the text.
            string retVal = "Could not change the status of the following reservations: \n\n";
            success = true;

            if (groupList != null)
            {
                switch (statusID)
                {
                    case (int)SBase.enumReservationStatus.DueInCode:
                    case (int)SBase.enumReservationStatus.StayoverCode:
                    case (int)SBase.enumReservationStatus.CancelledResCode:
                        foreach (SdhReservation res in groupList)
                        {
                            // The log entry is written before Save, so it remains even if the save
                            // does not succeed.
                            SdlActivityLog.AddActivity("User changed reservation status from " + SdlReservationStatuses.getStatus(res.ReservationStatusID).Description + " to " + SdlReservationStatuses.getStatus(statusID).Description,
                                Enums.ActivityCategory.Reservation, res.ReservationID, pActiveUserID);

                            res.ReservationStatusID = statusID;
                            res.Save(pActiveUserID);
                        }
                        break;
                    case (int)SBase.enumReservationStatus.CheckedInCode:
                        foreach (SdhReservation res in groupList)
                        {

                            // The count excludes res itself, so a reservation already checked in
                            // on its own room is not blocked by itself.
                            if (SdlCache.ActiveVenue.CountReservationStatusOnProduct(res.ProductID, (int)SBase.enumReservationStatus.CheckedInCode, res.ReservationID) <= 0)
                            {
                                SdlActivityLog.AddActivity("User changed reservation status from " + SdlReservationStatuses.getStatus(res.ReservationStatusID).Description + " to " + SdlReservationStatuses.getStatus(statusID).Description,

                                    Enums.ActivityCategory.Reservation, res.ReservationID, pActiveUserID);
                                res.ReservationStatusID = statusID;
                                res.Save(pActiveUserID);
                            }
                            else
                            {
                                if (success)
                                {
                                    success = false;
                                }
                                // For a blocked folio 812 the text gains 'Folio :812 Room :'
                                // followed by the product name and a newline. The loop then moves
                                // on, so the other rooms can still be checked in.
                                retVal = retVal + "Folio :" + res.ReservationID.ToString() + " Room :" + SdhProducts.GetProductName(res.ProductID) + "\n";
                            }
                        }
                        break;
                    case (int)SBase.enumReservationStatus.CheckedOutCode:
                        foreach (SdhReservation res in groupList)
                        {
                            if (res.ReservationStatusID != statusID)
                            {
                                SdlActivityLog.AddActivity("User changed reservation status from " + SdlReservationStatuses.getStatus(res.ReservationStatusID).Description + " to " + SdlReservationStatuses.getStatus(statusID).Description,
                                                                Enums.ActivityCategory.Reservation, res.ReservationID, pActiveUserID);
                                res.ReservationStatusID = statusID;
                                res.Save(pActiveUserID);
                            }
                        }
                        break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Sets the defaults for a group row: -1 for no group, an empty name, and
        /// SqlDateTime.MinValue (1 January 1753, the earliest value SQL Server's datetime type
        /// accepts) for both dates.
        /// </summary>
        private static Structs.GroupInfo initGroupInfo()
        {
            Structs.GroupInfo info = new Structs.GroupInfo();

            info.mGroupReservationID = -1;
            info.mGroupName = string.Empty;
            info.mArrivalDate = SqlDateTime.MinValue.Value;
            info.mDepartureDate = SqlDateTime.MinValue.Value;

            return info;
        }

        /// <summary>
        /// Returns the IDs of every reservation placed in the group, active or not, unlike
        /// GetResersFromGroupID, which returns only active ones. A non-positive ID or no matching
        /// rows gives null.
        /// </summary>
        public static List<int> GetGroupResIDs(int pGroupReservationID)
        {
            List<int> retval = new List<int>();

            SqlDataReader rdr;
            SqlConnection conn = SBase.Utils.newConnection();

            try
            {
                string query;

                if (pGroupReservationID <= 0)
                {
                    // Returns before Open, so the connection created above is never opened.
                    return null;
                }

                query = "SELECT ReservationID FROM SdReservations WHERE Group_ReservationID=" + pGroupReservationID.ToString();
                conn.Open();

                SqlCommand cmd = new SqlCommand(query, conn);

                rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    retval.Add(SBase.Utils.SQLGetId(rdr, 0));
                }
                rdr.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception(ex.Message, ex);
            }

            if (retval.Count <= 0)
            {
                return null;
            }

            return retval;
        }

        /// <summary>
        /// Finds which group a reservation belongs to. A non-positive ID or a missing row gives -1;
        /// otherwise the result is whatever SQLGetId reads from Group_ReservationID.
        /// </summary>
        public static int GetGroupID(int resID)
        {
            int retval = -1;
            SqlDataReader rdr;
            SqlConnection conn = SBase.Utils.newConnection();

            if (resID <= 0)
            {
                return -1;
            }

            try
            {
                string query;
                query = "SELECT Group_ReservationID FROM SdReservations WHERE ReservationID=" + resID.ToString();
                conn.Open();

                SqlCommand cmd = new SqlCommand(query, conn);

                rdr = cmd.ExecuteReader();

                // Uses if rather than while, so only the first row is read.
                if (rdr.Read())
                {
                    retval = SBase.Utils.SQLGetId(rdr, 0);
                }
                rdr.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception(ex.Message, ex);
            }
            return retval;
        }

        /// <summary>
        /// Returns the trimmed GroupName from the first row the database returns for the group. Any
        /// member row can supply it, because the query has no IsActive filter or ORDER BY.
        /// Non-positive IDs, missing rows and NULL names all give an empty string.
        /// </summary>
        public static string GetGroupName(int pGroupFolio)
        {
            string retval = "";
            SqlDataReader rdr;
            SqlConnection conn = SBase.Utils.newConnection();

            if (pGroupFolio <= 0)
            {
                return "";
            }

            try
            {
                string query;
                query = "SELECT GroupName FROM SdReservations WHERE Group_ReservationID=" + pGroupFolio.ToString();
                conn.Open();

                SqlCommand cmd = new SqlCommand(query, conn);

                rdr = cmd.ExecuteReader();

                if (rdr.Read())
                {
                    if (rdr.IsDBNull(0))
                    {
                        retval = "";
                    }
                    else
                    {
                        retval = rdr.GetString(0).Trim();
                    }
                }
                rdr.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception(ex.Message, ex);
            }
            return retval;
        }

        /// <summary>
        /// Moves the listed reservations into group pGroupFolioID and gives them pGroupName in a
        /// single UPDATE, matching by ID with no IsActive filter. A null or empty list returns
        /// false without querying; otherwise the result is true when at least one row changed.
        /// </summary>
        public static bool CreateNewSplitGroup(List<int> pReserIDs, int pGroupFolioID, string pGroupName)
        {
            if (pReserIDs == null)
            { return false; }
            if (pReserIDs.Count <= 0)
            { return false; }

            string whereClause = "";
            SqlConnection conn;
            bool retVal = false;

            conn = SBase.Utils.newConnection();
            try
            {
                foreach (int resID in pReserIDs)
                {
                    // Builds a comma-prefixed ID list: for 101, 102 and 105 the text becomes
                    // ',101,102,105'.
                    whereClause = whereClause + "," + resID.ToString();
                }

                // Dropping the first character removes the leading comma, leaving '101,102,105'
                // for the IN clause; the empty-list check above guarantees there is a character to
                // remove.
                whereClause = whereClause.Substring(1);

                SqlCommand cmd = new SqlCommand("UPDATE SdReservations SET Group_ReservationID=" + SBase.Utils.SQLSetIdStr(pGroupFolioID) +
                ",GroupName=@GroupName WHERE ReservationID IN (" + whereClause + ")", conn);
                // The group name goes in as a parameter, and a null name is stored as an empty
                // string.
                cmd.Parameters.AddWithValue("@GroupName", pGroupName ?? string.Empty);

                conn.Open();
                retVal = cmd.ExecuteNonQuery() > 0;
                conn.Close();

            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not change the reservation details", ex);
            }

            return retVal;
        }

        #endregion

        #region Conference

        /// <summary>
        /// Attaches group pGroupID to conference reservation pConfID and re-points its non-payment
        /// charges. It first reads the conference's ChargeMaster, account and contact, then looks
        /// for a group already under the conference. If one exists, pGroupID's active rows merge
        /// into it by taking its folio and name. Every moved row takes that group's ChargeMaster
        /// value, or false when there is none. The group's charges then go to the conference, to
        /// the existing group's master, or back to their original reservation.
        /// </summary>
        public static bool AddGroupToConference(int pConfID, int pGroupID, int pActiveUserID)
        {
            bool retVal = false;
            SqlConnection conn = SBase.Utils.newConnection();
            SqlDataReader rdr;
            string strQuery = "";
            int newGroupID = -1;
            string newGroupName = "";
            bool newGroupChargeMaster = false;
            bool chargeMaster = false;
            int confAccID = -1;
            int confContID = -1;


            try
            {
                conn.Open();
                // If pConfID has no row, chargeMaster stays false and the account and contact IDs
                // stay -1.
                strQuery = "SELECT ChargeMaster,Agent_AccountID,ContactID FROM SdReservations WHERE ReservationID=" + pConfID.ToString();
                SqlCommand cmd = new SqlCommand(strQuery, conn);
                rdr = cmd.ExecuteReader();
                if (rdr.Read())
                {
                    chargeMaster = rdr.GetBoolean(0);
                    confAccID = SBase.Utils.SQLGetId(rdr, 1);
                    confContID = SBase.Utils.SQLGetId(rdr, 2);
                }
                rdr.Close();

                // Matches the master row (Group_ReservationID equals ReservationID) of a plain
                // room group linked to this conference; only the first such row is used.
                strQuery = "SELECT Group_ReservationID,GroupName,ChargeMaster FROM SdReservations WHERE" +
                    " Conf_ReservationID=" + pConfID.ToString() +
                    " AND Group_ReservationID=ReservationID" +
                    " AND IsActive=" + SBase.Utils.SQLBoolean(true) +
                    " AND IsConference=" + SBase.Utils.SQLBoolean(false) +
                    " AND IsConfRoom=" + SBase.Utils.SQLBoolean(false);

                SqlCommand cmd2 = new SqlCommand(strQuery, conn);
                rdr = cmd2.ExecuteReader();
                if (rdr.Read())
                {
                    newGroupID = SBase.Utils.SQLGetId(rdr, 0);
                    newGroupName = SBase.Utils.SQLGetString(rdr, 1);
                    newGroupChargeMaster = rdr.GetBoolean(2);
                }
                rdr.Close();

                // The transactions are fetched before the UPDATE, while the rows still carry
                // pGroupID as their group.
                List<SdhTransaction> resGroupTrans = SdhTransaction.GetResGroupTrans(pGroupID, true);

                strQuery = "UPDATE SdReservations SET Conf_ReservationID=" + pConfID.ToString() +
                ",ChargeMaster=" + SBase.Utils.SQLBoolean(newGroupChargeMaster);

                // Without an existing group, the rows keep pGroupID as their folio and keep their
                // name; the @GroupName parameter is still added, but the statement does not use
                // it.
                if (newGroupID > 0)
                {
                    strQuery = strQuery + ",Group_ReservationID=" + newGroupID.ToString() + ",GroupName=@GroupName";
                }

                strQuery = strQuery + " WHERE Group_ReservationID=" + pGroupID.ToString() + " AND Isactive=" + SBase.Utils.SQLBoolean(true);
                SqlCommand cmd3 = new SqlCommand(strQuery, conn);
                cmd3.Parameters.AddWithValue("@GroupName", newGroupName ?? string.Empty);
                retVal = (cmd3.ExecuteNonQuery() > 0);

                conn.Close();

                if (resGroupTrans != null)
                {
                    for (int i = 0; i < resGroupTrans.Count; i++)
                    {
                        // Only transactions with no positive PaymentTypeID are re-pointed;
                        // payments stay where they are.
                        if (resGroupTrans[i].PaymentTypeID <= 0)
                        {

                            // When the conference charges master, the charge moves to the
                            // conference reservation and its account.
                            if (chargeMaster)
                            {
                                resGroupTrans[i].AccountID = confAccID;
                                resGroupTrans[i].ConfResID = pConfID;
                                // An account takes precedence over a contact: account 57 gives
                                // ContactID -1, while no account (-1) gives the conference's
                                // contact.
                                resGroupTrans[i].ContactID = (confAccID > 0 ? -1 : confContID);
                                resGroupTrans[i].ReservationID = pConfID;
                            }
                            else
                            {
                                resGroupTrans[i].AccountID = -1;
                                resGroupTrans[i].ConfResID = -1;
                                resGroupTrans[i].ContactID = -1;

                                // Without conference charging, the charge goes to the merged
                                // group's master when that group charges master, and otherwise
                                // back to the reservation it was first posted on.
                                if (newGroupChargeMaster)
                                {
                                    resGroupTrans[i].ReservationID = newGroupID;
                                }
                                else
                                {
                                    resGroupTrans[i].ReservationID = resGroupTrans[i].OriginalReservationID;
                                }

                            }
                            resGroupTrans[i].EditTransaction("Transaction Allocated", pActiveUserID);
                        }
                    }
                }

                // The log entry uses newGroupID and newGroupName; when no existing group was
                // found, these are -1 and an empty name.
                if (retVal)
                {
                    SdlActivityLog.AddActivity("User added group (" + newGroupName + ") to conference",
                        Enums.ActivityCategory.Reservation, newGroupID, pActiveUserID);
                }
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not save reservation", ex);
            }
            return retVal;
        }

        /// <summary>
        /// Builds a list of reservations and accounts: each active, non conference-room reservation
        /// in the group (pGroupOnly) or each checked-in one (otherwise). A conference reservation
        /// contributes one entry carrying its agent account. Any other reservation contributes a
        /// guest entry with AccID -1. Where eligible, it also contributes one entry per positive
        /// agent account, named through SdlAccount.GetName and with ContactID -1.
        /// </summary>
        public static List<Structs.ResInfo> GetOtherReservations(int pGroupResID, bool pGroupOnly)
        {
            string query;

            SqlCommand cmd;
            SqlDataReader rdr;

            Structs.ResInfo cinfo;

            int accID1, accID2, resid;
            bool isConference = false;

            List<Structs.ResInfo> retVal = new List<Structs.ResInfo>();
            SqlConnection conn = SBase.Utils.newConnection();
            try
            {
                // Columns read below are 0 ReservationID, 1 and 2 the two agent accounts, 3 the
                // display name, 4 the product name, 5 ContactID and 6 IsConference. The display
                // name is the group name for conference rows and the contact's first and last name
                // otherwise; ISNULL covers only the first name.
                query = "SELECT ReservationID,Agent_AccountID,Agent2_AccountID " +
                    ",CASE IsConference WHEN " + SBase.Utils.SQLBoolean(true) + " THEN GroupName ELSE (SELECT (ISNULL(Firstname,'') + ' ' + Lastname) FROM " +
                    SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID = SdReservations.ContactID) END" +
                    ",(SELECT Name FROM SdlProducts WHERE ProductID = SdReservations.ProductID),ContactID,IsConference FROM SdReservations" +
                    " WHERE IsActive=" + SBase.Utils.SQLBoolean(true) + " AND IsConfRoom=" + SBase.Utils.SQLBoolean(false);

                if (pGroupOnly)
                {
                    query = query + " AND Group_ReservationID=" + pGroupResID.ToString();
                }
                else
                {
                    // In this mode pGroupResID plays no part in the filter, so rows come from
                    // every group and from ungrouped reservations alike.
                    query = query + " AND ReservationStatusID=" + SBase.enumReservationStatus.CheckedInCode.ToString();
                }

                cmd = new SqlCommand(query, conn);

                conn.Open();
                rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {

                    resid = SBase.Utils.SQLGetId(rdr, 0);
                    accID1 = SBase.Utils.SQLGetId(rdr, 1);
                    accID2 = SBase.Utils.SQLGetId(rdr, 2);
                    // GetBoolean needs IsConference to be non-NULL on every row.
                    isConference = rdr.GetBoolean(6);

                    if (isConference)
                    {
                        cinfo = new Structs.ResInfo();
                        cinfo.ResID = resid;
                        cinfo.AccID = accID1;
                        cinfo.Name = (rdr.IsDBNull(3) ? "" : rdr.GetString(3));
                        cinfo.ProdName = (rdr.IsDBNull(4) ? "" : rdr.GetString(4));
                        cinfo.ContactID = SBase.Utils.SQLGetId(rdr, 5);
                        cinfo.IsConference = isConference;
                        retVal.Add(cinfo);
                    }
                    else
                    {
                        cinfo = new Structs.ResInfo();
                        cinfo.ResID = resid;
                        cinfo.AccID = -1;
                        cinfo.Name = (rdr.IsDBNull(3) ? "" : rdr.GetString(3));
                        cinfo.ProdName = (rdr.IsDBNull(4) ? "" : rdr.GetString(4));
                        cinfo.ContactID = SBase.Utils.SQLGetId(rdr, 5);
                        cinfo.IsConference = isConference;
                        retVal.Add(cinfo);

                        // Account entries are added for every reservation in checked-in mode, but
                        // in group mode only for the row whose ID equals pGroupResID. A master row
                        // with Agent_AccountID 40 and no second agent therefore yields a guest
                        // entry and an entry for account 40.
                        if ((!pGroupOnly) || resid == pGroupResID)
                        {
                            if (accID1 > 0)
                            {
                                cinfo.ResID = resid;
                                cinfo.AccID = accID1;
                                cinfo.ContactID = -1;
                                cinfo.Name = SdlAccount.GetName(accID1);
                                retVal.Add(cinfo);
                            }
                            if (accID2 > 0)
                            {
                                cinfo.ResID = resid;
                                cinfo.AccID = accID2;
                                cinfo.ContactID = -1;
                                cinfo.Name = SdlAccount.GetName(accID2);
                                retVal.Add(cinfo);
                            }
                        }
                    }
                }
                rdr.Close();
                cmd.Connection.Close();
            }
            catch (Exception ex)
            {
                conn.Close();
                throw new Exception("Could not get other reservations", ex);
            }
            return retVal;
        }

        #endregion

        #region Rooming List

        /// <summary>
        /// Produces one rooming-list line per active, non-no-show member of the group. Each is
        /// joined to its guest contact, so rows without a matching contact are left out. Dates are
        /// returned as dd/MM/yyyy text, and balances as the guest part, the company part and their
        /// sum. SaveRoomingListData takes the edited lines back.
        /// </summary>
        public static List<Structs.RoomingListDataStruct> GetRoomingListData(int pGroupReservationFolio)
        {
            List<Structs.RoomingListDataStruct> retVal = new List<Structs.RoomingListDataStruct>();
            Structs.RoomingListDataStruct rl = new Structs.RoomingListDataStruct();
            string sqlQuery = string.Empty;

            decimal guestBalance = 0;
            decimal companyBalance = 0;
            decimal totalBalance = 0;

            try
            {
                // Column order used below: 0 ID, 1 TempStorage, 2 ProductID, 3 and 4 names, 5 and
                // 6 dates, 7 to 10 pax, 11 Remarks, 12 UserField1, 13 ReservationText3ID, 14
                // UserField3, 15 MarketCategoryID, 16 day-rate count, and 17 and 18 balances.
                sqlQuery = "SELECT SdReservations.ReservationID,TempStorage,ProductID,C.FirstName,C.LastName,DateArrival,DateDepart,Adults,Child1,Child2,Child3,Remarks,UserField1,SdReservations.ReservationText3ID,UserField3,SdReservations.MarketCategoryID,(SELECT COUNT(*) FROM SxReservationRates SXR WHERE SXR.ReservationID=SdReservations.ReservationID),BalanceGuest,BalanceCompany FROM " +
                            SdlCache.GetSharedTableName("SdReservations") + " INNER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " C ON SdReservations.ContactID=C.ContactID" +
                            " WHERE Group_ReservationID=" + pGroupReservationFolio.ToString() +
                            " AND SdReservations.IsActive=" + SBase.Utils.SQLBoolean(true) +
                            " AND SdReservations.NoShow=" + SBase.Utils.SQLBoolean(false);

                using (SqlConnection sqlConn = SBase.Utils.newConnection())
                {
                    sqlConn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand(sqlQuery, sqlConn))
                    {
                        using (SqlDataReader sqlRdr = sqlCmd.ExecuteReader())
                        {
                            while (sqlRdr.Read())
                            {
                                int reservationID;
                                int productID;
                                string roomName;
                                string roomType;
                                int adults;
                                int child1;
                                int child2;
                                int child3;
                                string arrivalDate;
                                string departureDate;

                                reservationID = SBase.Utils.SQLGetId(sqlRdr, 0);

                                // A reservation in temporary storage is shown against product 1,
                                // with both labels set to 'Unallocated', instead of its stored
                                // ProductID.
                                if (SBase.Utils.SQLGetBoolean(sqlRdr, 1))
                                {
                                    productID = 1;
                                    roomName = "Unallocated";
                                    roomType = "Unallocated";
                                }
                                else
                                {
                                    productID = SBase.Utils.SQLGetId(sqlRdr, 2);
                                    roomName = SdhProducts.GetProductName(productID) + " - " + SdhProducts.GetProductDescription(productID);
                                    roomType = SdhProducts.GetProductTypeName(productID);
                                }

                                guestBalance = SBase.Utils.SQLGetDecimal(sqlRdr, 17);
                                companyBalance = SBase.Utils.SQLGetDecimal(sqlRdr, 18);

                                // For example, a guest balance of 150.00 and a company balance of
                                // 250.00 give a total of 400.00.
                                totalBalance = guestBalance + companyBalance;

                                adults = SBase.Utils.SQLObjectGetId(sqlRdr[7]);
                                child1 = SBase.Utils.SQLObjectGetId(sqlRdr[8]);
                                child2 = SBase.Utils.SQLObjectGetId(sqlRdr[9]);
                                child3 = SBase.Utils.SQLObjectGetId(sqlRdr[10]);

                                // An unset (minimum) arrival date is shown as today's date; the
                                // departure date is treated the same way below.
                                if (SBase.Utils.SQLGetDateTime(sqlRdr, 5) == SqlDateTime.MinValue)
                                {
                                    arrivalDate = DateTime.Now.Date.ToString("dd/MM/yyyy");
                                }
                                else
                                {
                                    // The format is day/month/year, and SaveRoomingListData parses
                                    // it back with Convert.ToDateTime, which follows the current
                                    // culture, so both must agree on that order.
                                    arrivalDate = SBase.Utils.SQLGetDateTime(sqlRdr, 5).ToString("dd/MM/yyyy");
                                }

                                if (SBase.Utils.SQLGetDateTime(sqlRdr, 6) == SqlDateTime.MinValue)
                                {
                                    departureDate = DateTime.Now.Date.ToString("dd/MM/yyyy");
                                }
                                else
                                {
                                    departureDate = SBase.Utils.SQLGetDateTime(sqlRdr, 6).ToString("dd/MM/yyyy");
                                }

                                rl = new Structs.RoomingListDataStruct();
                                rl.ProductID = productID;
                                rl.ProductTypeID = SdlCache.GetProductTypeID(productID);
                                rl.ReservationID = reservationID;
                                rl.RoomName = roomName;
                                rl.RoomType = roomType;
                                rl.FirstName = SBase.Utils.SQLGetString(sqlRdr, 3);
                                rl.LastName = SBase.Utils.SQLGetString(sqlRdr, 4);
                                rl.ArrivalDate = arrivalDate;
                                rl.DepartureDate = departureDate;
                                rl.Adults = adults;
                                rl.Child1 = child1;
                                rl.Child2 = child2;
                                rl.Child3 = child3;
                                rl.Remarks = SBase.Utils.SQLGetString(sqlRdr, 11);
                                rl.UserField1 = SBase.Utils.SQLGetString(sqlRdr, 12);
                                rl.ReservationText3ID = SBase.Utils.SQLGetZeroId(sqlRdr, 13);
                                rl.UserField3 = SBase.Utils.SQLGetString(sqlRdr, 14);
                                rl.MarketCategoryID = SBase.Utils.SQLGetZeroId(sqlRdr, 15);
                                rl.GuestBalance = guestBalance;
                                rl.CompanyBalance = companyBalance;
                                rl.TotalBalance = totalBalance;
                                // True when at least one SxReservationRates row exists for the
                                // reservation.
                                rl.HasDayRates = SBase.Utils.SQLGetId(sqlRdr, 16) > 0 ? true : false;

                                retVal.Add(rl);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return retVal;
        }

        /// <summary>
        /// Writes edited rooming-list lines back to their reservations one by one. Each line is
        /// checked for date order and, when its dates moved, for a clash on its room; lines that
        /// fail are skipped and reported. Lines that pass get guest names, pax, text fields and day
        /// rates, then a recalculated rate total and a save. When the venue automates transactions,
        /// reversal and recharging follow. Result is true when at least one line saved.
        /// </summary>
        public static Structs.MessagesResponseStruct SaveRoomingListData(Structs.RoomingListSaveData pRoomingListData)
        {
            Structs.MessagesResponseStruct retVal = new Structs.MessagesResponseStruct() { Result = false, Messages = new List<string>() };
            // The master reservation is loaded once; its status decides the zero-pax check, and it
            // receives the group charges and the day-rate log entries.
            SdhReservation groupRes = new SdhReservation(pRoomingListData.MasterResID);
            SdhTransactionGenerate pTransactionGenerator = new SdhTransactionGenerate(pRoomingListData.TerminalNo);
            bool success = false;
            List<string> errors = new List<string>();
            List<string> addErrors = new List<string>();
            SdhReservation res;
            bool proceed = false;

            short orgAdults;

            short orgChild1;

            short orgChild2;

            short orgChild3;

            DateTime arrivalDate;
            DateTime departureDate;

            bool updatePax;
            bool updateRec;
            bool updateRates = false;

            foreach (Structs.RoomingListDataStruct roomingDetail in pRoomingListData.RoomingListData)
            {
                res = new SdhReservation(roomingDetail.ReservationID);

                if (res != null)
                {
                    proceed = true;

                    // The stored dates are kept so the code can detect whether this line moved the
                    // stay.
                    arrivalDate = res.DateArrival;
                    departureDate = res.DateDeparture;

                    res.DateArrival = Convert.ToDateTime(roomingDetail.ArrivalDate);
                    // Activities venues ignore the departure column: the stay always ends the day
                    // after arrival.
                    if (SdlCache.ActiveVenue.VenueType == "Activities")
                    {
                        res.DateDeparture = res.DateArrival.AddDays(1);
                    }
                    else
                    {
                        res.DateDeparture = Convert.ToDateTime(roomingDetail.DepartureDate);
                    }


                    // A 24-hour reservation needs departure at least one day after arrival, while
                    // other reservations may depart the same day. Arrival and departure both on 10
                    // March therefore fail only in the 24-hour case.
                    if (res.Is24Hours)
                    {
                        if (res.DateDeparture.Date <= res.DateArrival.Date)
                        {
                            errors.Add(string.Format("The departure date on Folio : ${0} seems to be incorrect !", res.ReservationID));

                            proceed = false;
                        }
                    }
                    else
                    {
                        if (res.DateDeparture.Date < res.DateArrival.Date)
                        {
                            errors.Add(string.Format("The departure date on Folio : ${0} seems to be incorrect !", res.ReservationID));

                            proceed = false;
                        }
                    }
                    // Compared as full DateTime values, so a difference in time of day also counts
                    // as a date change.
                    updateRec = ((arrivalDate != res.DateArrival) || (departureDate != res.DateDeparture));

                    if (updateRec)
                    {
                        // Counts other reservations on the same product that overlap the new dates
                        // and times, excluding this one; any count blocks the line and adds its
                        // room to addErrors.
                        if (SdlCache.ActiveVenue.CountReservationsOnProduct(res.DateArrival, res.DateDeparture, res.StartTime, res.EndTime, res.ProductID, res.ReservationID) > 0)
                        {
                            addErrors.Add("Room (" + SdhProducts.GetProductName(res.ProductID) + " - " + SdhProducts.GetProductDescription(res.ProductID) + ")");

                            proceed = false;
                        }
                    }
                    if (proceed)
                    {
                        orgAdults = res.Adults;
                        orgChild1 = res.Child1;
                        orgChild2 = res.Child2;
                        orgChild3 = res.Child3;

                        //guest first and last names are stored against the Contact ID not the reservation. So we need to update the SdhReservation.Contacts property.
                        if (res.Contacts != null)
                        {
                            for (int i = 0; i < res.Contacts.Count; i++)
                            {
                                if (res.Contacts[i].ContactID == res.ContactID) //the current contact is the guest
                                {
                                    // Blank input leaves the stored name alone. A blank first name
                                    // is skipped, and a blank last name ends the search without
                                    // touching the last name.
                                    if (!string.IsNullOrEmpty(roomingDetail.FirstName.Trim()))
                                        res.Contacts[i].Firstname = roomingDetail.FirstName.Trim();
                                    if (string.IsNullOrEmpty(roomingDetail.LastName.Trim()))
                                        break;
                                    res.Contacts[i].Lastname = roomingDetail.LastName.Trim();
                                    break;
                                }
                            }
                        }

                        // Each pax field is logged when the entered value differs from the stored
                        // one, then stored with negatives turned into 0; entering -2 logs -2 but
                        // saves 0.
                        if ((res.ReservationID > 0) && (Convert.ToInt16(roomingDetail.Adults) != orgAdults))
                        { SdlActivityLog.AddActivity("Reservation adults changed from " + orgAdults.ToString() + " to " + roomingDetail.Adults.ToString(), Enums.ActivityCategory.Reservation, res.ReservationID, pRoomingListData.ActiveUserID); }

                        res.Adults = Convert.ToInt16(roomingDetail.Adults > 0 ? roomingDetail.Adults : 0);

                        if ((res.ReservationID > 0) && (Convert.ToInt16(roomingDetail.Child1) != orgChild1))
                        { SdlActivityLog.AddActivity("Reservation child1 changed from " + orgChild1.ToString() + " to " + roomingDetail.Child1.ToString(), Enums.ActivityCategory.Reservation, res.ReservationID, pRoomingListData.ActiveUserID); }

                        res.Child1 = Convert.ToInt16(roomingDetail.Child1 > 0 ? roomingDetail.Child1 : 0);

                        if ((res.ReservationID > 0) && (Convert.ToInt16(roomingDetail.Child2) != orgChild2))
                        { SdlActivityLog.AddActivity("Reservation child2 changed from " + orgChild2.ToString() + " to " + roomingDetail.Child2.ToString(), Enums.ActivityCategory.Reservation, res.ReservationID, pRoomingListData.ActiveUserID); }

                        res.Child2 = Convert.ToInt16(roomingDetail.Child2 > 0 ? roomingDetail.Child2 : 0);

                        if ((res.ReservationID > 0) && (Convert.ToInt16(roomingDetail.Child3) != orgChild3))
                        { SdlActivityLog.AddActivity("Reservation child3 changed from " + orgChild3.ToString() + " to " + roomingDetail.Child3.ToString(), Enums.ActivityCategory.Reservation, res.ReservationID, pRoomingListData.ActiveUserID); }

                        res.Child3 = Convert.ToInt16(roomingDetail.Child3 > 0 ? roomingDetail.Child3 : 0);

                        // If the master is checked in and this line ends with no guests at all,
                        // the method stops at once with only this message. Lines already saved
                        // stay saved, later lines are not processed, and errors collected so far
                        // are not reported.
                        if ((groupRes.ReservationStatusID == SBase.enumReservationStatus.CheckedInCode) && (res.Adults == 0 && res.Child1 == 0 && res.Child2 == 0 && res.Child3 == 0))
                        {
                            retVal.Result = false;
                            retVal.Messages.Add(string.Format("First enter number of adults or children ! for folio #${0}", res.ReservationID));

                            return retVal;
                        }
                        else
                        {
                            res.Remarks = roomingDetail.Remarks;
                            res.UserText1 = roomingDetail.UserField1;
                            res.ReservationText3ID = roomingDetail.ReservationText3ID;
                            res.UserText3 = roomingDetail.UserField3;
                            res.MarketCatID = roomingDetail.MarketCategoryID;

                            #region Day Rates
                            // Day rates are handled only when the line carries a list.
                            if (roomingDetail.DayRates != null)
                            {
                                // A reservation with no day rates yet takes the new list as it is.
                                // Each added day is logged against the master, and existing
                                // accommodation charges are reversed with a per-day-rate reason.
                                if (res.ReservationRates == null)
                                {
                                    List<ReservationRates> rls = roomingDetail.DayRates;
                                    if (rls != null)
                                    {
                                        foreach (ReservationRates rlData in rls)
                                        {
                                            SdlActivityLog.AddActivity("Day rate added for " + rlData.Date.ToString("dd MMMM yyyy") + " - " + rlData.RateName + " for " + rlData.Adults.ToString() + " adults and " + (rlData.Child1 + rlData.Child2 + rlData.Child3).ToString() + " children.",
                                                Enums.ActivityCategory.Reservation, groupRes.ReservationID, pRoomingListData.ActiveUserID);
                                        }
                                        res.ReservationRates = rls;
                                        updateRates = true;

                                        List<string> messages = null;
                                        SdhTransaction.ReverseAccom(res, out messages, "Rate changed to Per Day Rate", pRoomingListData.ActiveUserID, true);
                                    }
                                }
                                else
                                {
                                    List<ReservationRates> rls = roomingDetail.DayRates;
                                    List<Structs.TransactionsReversalDetail> revList = new List<Structs.TransactionsReversalDetail>();
                                    if (rls != null)
                                    {
                                        // With existing day rates, the new list is compared and
                                        // applied only when ReverseDayRates is set; otherwise the
                                        // stored day rates are kept and the new ones ignored.
                                        if (pRoomingListData.ReverseDayRates)
                                        {
                                            foreach (ReservationRates rlData in rls)
                                            {
                                                foreach (ReservationRates obRl in res.ReservationRates)
                                                {
                                                    // Each new day is compared with the stored day of
                                                    // the same date. A changed rate name, custom rate or
                                                    // RateChanged flag queues a reversal for that date;
                                                    // otherwise a changed pax count does. The inner loop
                                                    // stops at the first stored day with that date,
                                                    // whether or not anything differed.
                                                    if (rlData.Date.Date == obRl.Date.Date)
                                                    {
                                                        if ((rlData.RateNameID != obRl.RateNameID) || (rlData.CustomRateID != obRl.CustomRateID) || (rlData.RateChanged))
                                                        {
                                                            revList.Add(new Structs.TransactionsReversalDetail() { ReservationID = rlData.ReservationID, Reason = "Day rates were changed.", Date = rlData.Date });

                                                            SdlActivityLog.AddActivity("Day rate changed from " + obRl.RateName + " to " + rlData.RateName + " for " + rlData.Date.ToString("dd MMMM yyyy") +
                                                                 " for " + rlData.Adults.ToString() + " adults and " + (rlData.Child1 + rlData.Child2 + rlData.Child3).ToString() + " children.",
                                                                 Enums.ActivityCategory.Reservation, groupRes.ReservationID, pRoomingListData.ActiveUserID);
                                                            break;
                                                        }
                                                        else if ((rlData.Adults != obRl.Adults) || (rlData.Child1 != obRl.Child1) || (rlData.Child2 != obRl.Child2) || (rlData.Child3 != obRl.Child3))
                                                        {
                                                            revList.Add(new Structs.TransactionsReversalDetail() { ReservationID = rlData.ReservationID, Reason = "Day rates pax was changed.", Date = rlData.Date });

                                                            SdlActivityLog.AddActivity("Day rate pax was changed to " + rlData.Adults.ToString() + " adults and " + (rlData.Child1 + rlData.Child2 + rlData.Child3).ToString() + " children for " +
                                                                rlData.RateName + " for " + rlData.Date.ToString("dd MMMM yyyy"),
                                                                 Enums.ActivityCategory.Reservation, groupRes.ReservationID, pRoomingListData.ActiveUserID);
                                                            break;
                                                        }
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    if (pRoomingListData.ReverseDayRates)
                                    {
                                        // Transactions are cancelled only for the dates queued
                                        // above, with one call per date.
                                        if (revList.Count > 0)
                                        {
                                            foreach (Structs.TransactionsReversalDetail pRev in revList)
                                            {
                                                SdhTransaction.CancelDayRateTransactionsForDate(pRev.ReservationID, pRev.Date, pRev.Reason, pRoomingListData.ActiveUserID);
                                            }
                                        }
                                        else if ((res.ReservationRates == null) && (rls.Count > 0))
                                        {
                                            List<string> messages = null;
                                            SdhTransaction.ReverseAccom(res, out messages, "Rate changed to Per Day Rate", pRoomingListData.ActiveUserID, true);
                                        }

                                        res.ReservationRates = rls;
                                        updateRates = true;
                                    }
                                }
                            }
                            #endregion

                            // Any difference between stored and entered pax, together with date or
                            // rate changes, makes RateTotal be recomputed from the updated
                            // reservation before saving.
                            updatePax = ((orgAdults != roomingDetail.Adults) || (orgChild1 != roomingDetail.Child1) || (orgChild2 != roomingDetail.Child2) || (orgChild3 != roomingDetail.Child3));

                            if (updatePax || updateRec || updateRates)
                            {
                                res.RateTotal = pTransactionGenerator.GetReservationRateAmount(res);
                            }

                            if (res.Save(pRoomingListData.ActiveUserID))
                            {
                                success = true;

                                //This Reverse Transactions and Charges to reservation.
                                if ((updatePax || updateRec || updateRates) && SdlCache.ActiveVenue.AutomateTransactions(res) == Enums.AutomateTransConsts.Always)
                                {
                                    // This block runs only where AutomateTransactions returns
                                    // Always. Accommodation is reversed with a reason chosen by
                                    // priority, pax change first and date change second, so a
                                    // rate-only change reverses nothing here before the group is
                                    // charged again.
                                    List<string> messages = null;
                                    if (updatePax)
                                    {
                                        SdhTransaction.ReverseAccom(res, out messages, "Pax was changed", pRoomingListData.ActiveUserID, true);

                                    }
                                    else if (updateRec)
                                    {
                                        DateTime prevArriDate;
                                        DateTime prevDepDate;

                                        SdhTransaction.ReverseAccom(res, out messages, "Dates were changed", pRoomingListData.ActiveUserID, true);

                                        prevArriDate = arrivalDate;
                                        prevDepDate = departureDate;

                                        // Arrival and departure changes are logged separately; the
                                        // departure entry is skipped for Activities venues, whose
                                        // departure only follows the arrival.
                                        if (res.DateArrival.Date != prevArriDate.Date)
                                        { SdlActivityLog.AddActivity("User changed arrival date from " + prevArriDate.ToString("dd MMMM yyyy") + " to " + res.DateArrival.ToString("dd MMMM yyyy"), Enums.ActivityCategory.Reservation, res.ReservationID, pRoomingListData.ActiveUserID); }
                                        if (res.DateDeparture.Date != prevDepDate.Date)
                                        {
                                            if (SdlCache.ActiveVenue.VenueType != "Activities")
                                            { SdlActivityLog.AddActivity("User changed departure date from " + prevDepDate.ToString("dd MMMM yyyy") + " to " + res.DateDeparture.ToString("dd MMMM yyyy"), Enums.ActivityCategory.Reservation, res.ReservationID, pRoomingListData.ActiveUserID); }

                                            // The stay-change report is sent only with an internet
                                            // connection, and only for BookingCom channel
                                            // reservations whose stay is in progress: arrival on
                                            // or before today and previous departure on or after
                                            // today.
                                            if (SBase.Utils.IsConnectedToInternet())
                                            {
                                                if (res.ChannelID == Convert.ToInt32(Enums.ChannelID.BookingCom)) //Booking COM reporting
                                                {

                                                    if (res.DateArrival.Date <= DateTime.Today.Date && prevDepDate.Date >= DateTime.Today.Date)
                                                    {
                                                        decimal guestBalance;
                                                        decimal compBalance;
                                                        decimal totBalance;

                                                        guestBalance = 0;
                                                        compBalance = 0;
                                                        totBalance = 0;

                                                        // The balance sent is the company plus guest
                                                        // balance, recalculated after the dates changed.
                                                        SdhTransaction.CalcReservationBalance(res.ReservationID, ref compBalance, ref guestBalance, false);

                                                        totBalance = guestBalance + compBalance;

                                                        try
                                                        {
                                                            SdlCache.PMS2WEB.UploadBookingComReports(res.DateDeparture, totBalance, res.WebResNumber, res.ReservationID, res.VenueID, Convert.ToInt32(Enums.BookingComReportType.StayChanged));
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            // A failed upload is only written to the debug log,
                                                            // so it does not stop the rooming-list save.
                                                            SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Debug);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // When the line just saved is the master itself, the master is
                                    // reloaded so group charging works from its new state.
                                    if (groupRes.ReservationID == res.ReservationID)
                                    {
                                        groupRes = new SdhReservation(groupRes.ReservationID);
                                    }

                                    // Charges for this line are regenerated through the master,
                                    // using the master's arrival date.
                                    pTransactionGenerator.ChargeGroupReservation(groupRes, res, pRoomingListData.ActiveUserID, groupRes.DateArrival);
                                    if (messages != null)
                                    {
                                        if (messages.Count > 0)
                                        {
                                            retVal.Messages.Add("Transaction error on folio #" + res.ReservationID.ToString() + ":");
                                            retVal.Messages.AddRange(messages);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Error text goes in front of any transaction messages. With a date error E1 and a
            // blocked room R1, the list reads: header, E1, R1, the 'already booked' sentence, a
            // newline entry, then the transaction messages. The sentence is added even when only
            // date errors occurred.
            if (errors.Count > 0 || addErrors.Count > 0)
            {
                addErrors.Add("is already booked, or has just been booked by someone else, in the specified dates");
                retVal.Messages.Insert(0, "\n");
                retVal.Messages.InsertRange(0, addErrors);
                retVal.Messages.InsertRange(0, errors);

                retVal.Messages.Insert(0, "Some of the reservations could not be saved:");
            }

            // Activities venues that automate transactions charge the whole group once after all
            // lines, using the master's folio, charge-master flag and arrival date.
            if (SdlCache.ActiveVenue.VenueType == "Activities" && SdlCache.ActiveVenue.AutomateTransactions(groupRes) == Enums.AutomateTransConsts.Always)
            {
                pTransactionGenerator.ChargeGroupReservations(groupRes.GroupReservationFolio, groupRes.ChargeMaster, pRoomingListData.ActiveUserID, groupRes.DateArrival);
            }

            // success is true when at least one line saved, even if other lines failed.
            retVal.Result = success;

            return retVal;
        }

        /// <summary>
        /// Writes the group details to every active member in one UPDATE: name, voucher, remarks
        /// and four reference IDs. Contact nationalities are then updated for the group whether or
        /// not any row changed. When rows changed, the seven activity entries are written on a
        /// background task. The method therefore returns before the log is complete, and errors in
        /// that task do not reach the caller.
        /// </summary>
        public static bool SaveGroupDetailsToMembers(int pGroupResID, int pActiveUserID, Structs.GroupDetailsSaveData pGroupDetails)
        {
            string sqlQuery = string.Empty;
            bool retVal = false;

            try
            {
                sqlQuery = "UPDATE SdReservations SET  GroupName=" + Tables.SQLString("SdReservations", "GroupName", pGroupDetails.GroupName, true) +
                    ",Voucher=" + Tables.SQLString("SdReservations", "Voucher", pGroupDetails.Voucher, true) +
                    ",Remarks=" + Tables.SQLString("SdReservations", "Remarks", pGroupDetails.Remarks, true) +
                    ",ReservationTypeID=" + SBase.Utils.SQLSetIdStr(pGroupDetails.ReservationTypeID) +
                    ",ReservationReasonID=" + SBase.Utils.SQLSetIdStr(pGroupDetails.ReservationReasonID) +
                    ",ReferalID=" + SBase.Utils.SQLSetIdStr(pGroupDetails.ReferalID) +
                    ",IntTourOperatorID=" + SBase.Utils.SQLSetIdStr(pGroupDetails.IntTourOperatorID) +
                    " WHERE Group_ReservationID=" + pGroupResID.ToString() + " AND IsActive=" + SBase.Utils.SQLBoolean(true);

                using (SqlConnection sqlConn = SBase.Utils.newConnection())
                {
                    sqlConn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand(sqlQuery, sqlConn))
                    {
                        retVal = sqlCmd.ExecuteNonQuery() > 0;
                    }
                }

                SdlContact.UpdateGroupContactNationalities(pGroupResID, pGroupDetails.CountryID);

                if (retVal)
                {
                    Task.Factory.StartNew(() =>
                    {
                        SdlActivityLog.AddGroupActivity("User changed the group name to '" + pGroupDetails.GroupName + "'", Enums.ActivityCategory.Reservation, pGroupResID, pActiveUserID);
                        SdlActivityLog.AddGroupActivity("User changed the group voucher to '" + pGroupDetails.Voucher + "'", Enums.ActivityCategory.Reservation, pGroupResID, pActiveUserID);
                        SdlActivityLog.AddGroupActivity("User changed the group reservation remarks.", Enums.ActivityCategory.Reservation, pGroupResID, pActiveUserID);
                        // -1 is passed as the old rate because doActivityLog uses that argument
                        // only for RateNameID.
                        doActivityLog("ReservationTypeID", pGroupDetails.ReservationTypeID, pActiveUserID, pGroupResID, -1);
                        doActivityLog("ReservationReasonID", pGroupDetails.ReservationReasonID, pActiveUserID, pGroupResID, -1);
                        doActivityLog("ReferalID", pGroupDetails.ReferalID, pActiveUserID, pGroupResID, -1);
                        doActivityLog("IntTourOperatorID", pGroupDetails.IntTourOperatorID, pActiveUserID, pGroupResID, -1);
                    });
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

            return retVal;
        }

        #endregion

        #region NoShows

        /// <summary>
        /// Takes one reservation out of its group after a series of checks, each of which returns a
        /// ResponseStruct with its reason. The checks cover the user's security right, a non-zero
        /// pax count, the CRS lock, the conference lock, a master room with other members, and
        /// invoices on the reservation or its transactions. If all pass, transactions that came
        /// from this reservation but sit elsewhere move back, then the group name and folio are
        /// cleared and the reservation is saved.
        /// </summary>
        public static Structs.ResponseStruct RemoveFromGroup(int pReservationID, int pActiveUserID)
        {
            SdhReservation res = null;
            Structs.ResponseStruct retVal = new Structs.ResponseStruct() { ID = pReservationID, Result = false, MessageText = string.Empty, CaptionText = string.Empty };

            // The same security number is passed to GetAppSecurityInfo to build the denial message
            // from its name and ID.
            if (!SdhUserSecurity.UserMayExecute(pActiveUserID, 206))
            {
                Structs.AppSecurityInfo info = SdhUserSecurity.GetAppSecurityInfo(206);
                retVal.Result = false;
                retVal.MessageText =
                    "You do not have Security settings to execute '" + info.mName + "'. (" + info.mAppSecuretyID.ToString() + ")";
                retVal.CaptionText = "Security";
                return retVal;
            }

            res = new SdhReservation(pReservationID);
            SdlContact cnt = new SdlContact(res.ContactID);

            if (res.Adults == 0 && res.Child1 == 0 && res.Child2 == 0 && res.Child3 == 0)
            {
                retVal.Result = false;
                retVal.CaptionText = "Error";
                retVal.MessageText = "First enter number of adults or children !";
                return retVal;
            }
            else
            {
                if (SdlCache.IsLockedByCRS(res))
                {
                    retVal.Result = false;
                    retVal.CaptionText = "Error";
                    retVal.MessageText = "This feature is disabled by CRS until arrival !";
                    return retVal;
                }
                else
                {
                    if (SdhReservation.IsDisableRemoveFromGroup(res.ConfResID))
                    {
                        retVal.Result = false;
                        retVal.CaptionText = "Error";
                        retVal.MessageText = "Reservation locked in conference system !";
                        return retVal;
                    }
                    else
                    {
                        // A master row may leave only when it is the group's sole active member in
                        // this venue, that is when GetGroupProducts returns a single entry or
                        // null.
                        if (res.ReservationID == res.GroupReservationFolio)
                        {
                            List<int> groupRess = SdhGroupReservation.GetGroupProducts(res.GroupReservationFolio);
                            if (groupRess != null)
                            {
                                if (groupRess.Count > 1)
                                {
                                    retVal.Result = false;
                                    retVal.CaptionText = "Remove From Group";
                                    retVal.MessageText = "Cannot remove the Master Room of this group !";
                                    return retVal;
                                }
                            }
                        }

                        int invID = SdhInvoice.GetInvoiceIDOnReservation(res.ReservationID, false);

                        if (invID <= 0)
                        {
                            if (!SdhInvoice.IsResTransInvoiced(res.ReservationID, res.GroupReservationFolio, res.ConfResID))
                            {
                                List<SdhTransaction> transList = null;
                                // For a grouped reservation the whole group's transactions are
                                // scanned; otherwise only the reservation's own are.
                                if (res.GroupReservationFolio > 0)
                                {
                                    transList = SdhTransaction.GetResGroupTrans(res.GroupReservationFolio, true);
                                }
                                else
                                {
                                    transList = SdhTransaction.GetResGroupTrans(res.ReservationID, false);
                                }

                                if (transList != null)
                                {
                                    for (int i = 0; i < transList.Count; i++)
                                    {
                                        // Same rule as TransferResTrans: only uninvoiced
                                        // transactions first posted here and now sitting on
                                        // another reservation are moved back.
                                        if ((transList[i].ReservationID != res.ReservationID) && (transList[i].OriginalReservationID == res.ReservationID) && !(SdhTransaction.IsInvoiced(transList[i].TransactionID)))
                                        {
                                            SdhTransaction.TransferTrans(transList[i].TransactionID, res.ReservationID, pActiveUserID);
                                        }
                                    }
                                }

                                res.GroupName = "";
                                // A folio of -1 fails the positive-ID checks used throughout this
                                // class, so the reservation is treated as belonging to no group.
                                res.GroupReservationFolio = -1;

                                // Result becomes true only when the save succeeds; a failed save
                                // returns false with empty texts.
                                if (res.Save(pActiveUserID))
                                {
                                    retVal.Result = true;
                                    retVal.CaptionText = string.Empty;
                                    retVal.MessageText = string.Empty;
                                }
                            }
                            else
                            {
                                retVal.Result = false;
                                retVal.CaptionText = "Remove From Group";
                                retVal.MessageText = "There are transactions from the selected reservation that are on an invoice. Please cancel the invoice before removing the reservation from this group";
                            }
                        }
                        else
                        {
                            retVal.Result = false;
                            retVal.CaptionText = "Remove From Group";
                            retVal.MessageText = "There are transactions in the selected reservation that are on an invoice. Please cancel the invoice before removing the reservation from this group";
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Makes pReservationID the master of its group. Every active member in the venue is
        /// re-pointed to it and saved, and then the reservation itself is saved. When it charges
        /// master, doAllocation then moves qualifying uninvoiced charges onto it, cancelling
        /// invoices first if pCancelInvoices is set. A reservation that is already master, a CRS
        /// lock or a missing group list each end with an explanatory response.
        /// </summary>
        public static Structs.ResponseStruct MakeMasterRoom(int pReservationID, bool pCancelInvoices, string pCancelReason, int pActiveUserID)
        {
            List<SdhReservation> groupList = null;

            SdhReservation res = null;
            Structs.ResponseStruct retVal = new Structs.ResponseStruct() { ID = pReservationID, Result = false, MessageText = string.Empty, CaptionText = string.Empty };

            if (!SdhUserSecurity.UserMayExecute(pActiveUserID, 202))
            {
                Structs.AppSecurityInfo info = SdhUserSecurity.GetAppSecurityInfo(202);
                retVal.Result = false;
                retVal.MessageText =
                    "You do not have Security settings to execute '" + info.mName + "'. (" + info.mAppSecuretyID.ToString() + ")";
                retVal.CaptionText = "Security";
                return retVal;
            }


            res = new SdhReservation(pReservationID);
            SdlContact cnt = new SdlContact(res.ContactID);

            if (SdlCache.IsLockedByCRS(res))
            {
                retVal.Result = false;
                retVal.CaptionText = "Error";
                retVal.MessageText = "This feature is disabled by CRS until arrival !";
                return retVal;
            }
            else
            {
                if (res.ReservationID != res.GroupReservationFolio)
                {
                    // The list normally includes this reservation too, under its old folio; that
                    // copy is saved with the new folio in the loop, and res is saved again below.
                    groupList = SdhGroupReservation.GetGroupResers(res.GroupReservationFolio);
                    if (groupList != null)
                    {
                        foreach (SdhReservation groupRes in groupList)
                        {

                            groupRes.GroupReservationFolio = res.ReservationID;
                            groupRes.Save(pActiveUserID);
                        }
                        res.GroupReservationFolio = res.ReservationID;
                        // Result reflects only this final save, not the saves of the other
                        // members.
                        retVal.Result = res.Save(pActiveUserID);
                        retVal.CaptionText = string.Empty;
                        retVal.MessageText = string.Empty;

                        // doAllocation reloads the group by the new folio, so it must run after
                        // the saves above.
                        if (res.ChargeMaster)
                        {
                            doAllocation(res, pCancelInvoices, pCancelReason, pActiveUserID);
                        }
                    }
                    else
                    {
                        retVal.Result = false;
                        retVal.CaptionText = "Group";
                        retVal.MessageText = "Could not load group reservations";
                    }
                }
                else
                {
                    retVal.Result = false;
                    retVal.CaptionText = "Master Room";
                    retVal.MessageText = "This reservation is already the group master room";
                }
            }

            return retVal;
        }

        /// <summary>
        /// Moves uninvoiced charges after a master change. If pRes charges master, each member's
        /// own transactions are loaded and qualifying ones move to the group folio and its contact.
        /// Otherwise the whole group's transactions are loaded once, and for each member, those
        /// first posted on it but now elsewhere move back. Invoices are cancelled first only when
        /// pCancelInvoices is set. Finally, every active row's ChargeMaster is set to pRes's value.
        /// </summary>
        private static void doAllocation(SdhReservation pRes, bool pCancelInvoices, string pCancelReason, int pActiveUserID)
        {
            bool hasInvoice = false;
            SdhInvoice inv = new SdhInvoice();
            List<SdhReservation> groupList = SdhGroupReservation.GetGroupResers(pRes.GroupReservationFolio);
            List<SdhTransaction> groupTrans = null;

            if (!pRes.ChargeMaster)
            {
                groupTrans = SdhTransaction.GetResGroupTrans(pRes.GroupReservationFolio, false);
            }

            if (groupList != null)
            {
                foreach (SdhReservation groupRes in groupList)
                {
                    hasInvoice = false;

                    if (pRes.ChargeMaster)
                    {
                        groupTrans = SdhTransaction.GetResGroupTrans(groupRes.ReservationID, false);
                        // The invoice check follows the same split: each member is checked when
                        // the master charges, and pRes alone is checked otherwise.
                        if (SdhInvoice.GetInvoiceIDOnReservation(groupRes.ReservationID, false) > 0)
                        {
                            hasInvoice = true;
                        }
                    }
                    else
                    {
                        if (SdhInvoice.GetInvoiceIDOnReservation(pRes.ReservationID, false) > 0)
                        {
                            hasInvoice = true;
                        }
                    }

                    if (hasInvoice)
                    {
                        if (pCancelInvoices)
                        {
                            if (pRes.ChargeMaster)
                            {
                                inv.CancelResInvoices(groupRes.ReservationID, pCancelReason, pActiveUserID);
                            }
                            else
                            {
                                inv.CancelResInvoices(pRes.ReservationID, pCancelReason, pActiveUserID);
                            }
                        }
                    }
                    if (groupTrans != null)
                    {
                        foreach (SdhTransaction trans in groupTrans)
                        {
                            // Only levies, packages, expense types, accommodation and conference
                            // products are considered, and an invoiced transaction is never moved.
                            if (trans.LevyID > 0 || trans.PackageID > 0 || trans.ExpenseTypeID > 0 || SdlCache.IsAccommodation(trans.ProductID) || SdlCache.IsConference(trans.ProductID))
                            {
                                if (!SdhTransaction.IsInvoiced(trans.TransactionID))
                                {
                                    // Expense type 2 is handled on its own. Transactions with any
                                    // other expense type, and conference-product lines matching
                                    // none of the cases below, stay where they are.
                                    if (trans.ExpenseTypeID > 0 && 2 == trans.ExpenseTypeID)
                                    {
                                        if (pRes.ChargeMaster)
                                        {
                                            if (trans.ReservationID != pRes.GroupReservationFolio)
                                            {
                                                trans.UpdateReservationID(pRes.GroupReservationFolio, SdhReservation.GetContactID(pRes.GroupReservationFolio), pActiveUserID);
                                            }
                                        }
                                        else
                                        {
                                            if ((trans.OriginalReservationID == groupRes.ReservationID) && (trans.ReservationID != groupRes.ReservationID))
                                            {
                                                trans.UpdateReservationID(groupRes.ReservationID, groupRes.ContactID, pActiveUserID);
                                            }
                                        }
                                    }
                                    else if (trans.PaymentTypeID <= 0 && trans.ExpenseTypeID <= 0)
                                    {
                                        // Non-payment, non-expense package lines with a product
                                        // move by the same rules as the expense case above.
                                        if (trans.PackageID > 0 && trans.ProductID > 0)
                                        {

                                            if (pRes.ChargeMaster)
                                            {
                                                if (trans.ReservationID != pRes.GroupReservationFolio)
                                                {
                                                    trans.UpdateReservationID(pRes.GroupReservationFolio, SdhReservation.GetContactID(pRes.GroupReservationFolio), pActiveUserID);
                                                }
                                            }
                                            else
                                            {
                                                if ((trans.OriginalReservationID == groupRes.ReservationID) && (trans.ReservationID != groupRes.ReservationID))
                                                {
                                                    trans.UpdateReservationID(groupRes.ReservationID, groupRes.ContactID, pActiveUserID);
                                                }
                                            }

                                        }
                                        else if ((trans.ProductID > 0 && SdlCache.IsAccommodation(trans.ProductID)) || trans.LevyID > 0)
                                        {
                                            // Accommodation products and levies follow the same
                                            // move rules as well.
                                            if (pRes.ChargeMaster)
                                            {
                                                if (trans.ReservationID != pRes.GroupReservationFolio)
                                                {
                                                    trans.UpdateReservationID(pRes.GroupReservationFolio, SdhReservation.GetContactID(pRes.GroupReservationFolio), pActiveUserID);
                                                }
                                            }
                                            else
                                            {
                                                if ((trans.OriginalReservationID == groupRes.ReservationID) && (trans.ReservationID != groupRes.ReservationID))
                                                {
                                                    trans.UpdateReservationID(groupRes.ReservationID, groupRes.ContactID, pActiveUserID);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Runs even when the group list is null, so the ChargeMaster flag is written in every
            // case.
            ChangeGroupAllocation(pRes.GroupReservationFolio, pRes.ChargeMaster);
        }

        /// <summary>
        /// Creates one new reservation per selected room in an existing group. The conference link,
        /// 24-hour flag, folio and charge-master setting are copied from the master reservation,
        /// and the dates, name and rates come from the wizard. Pax start at zero, except for one
        /// adult in Activities venues. The method returns true whatever the individual saves
        /// report, and only successful saves are logged.
        /// </summary>
        public static bool AddGroupMember(Structs.NewReservationWizardDetails pResDetails, string pActiveTerminalID)
        {
            SdhReservation res = null;
            SdlContact cnt = null;
            SdhReservation masterRoomRes = new SdhReservation(pResDetails.GroupReservationFolio);
            SdhTransactionGenerate pTransactionGenerate = new SdhTransactionGenerate(pActiveTerminalID);

            foreach (Structs.SelectedRoomsDetails roomDetails in pResDetails.SelectedRooms)
            {

                res = new SdhReservation();

                res.Contacts = new List<SdlContact>();
                res.ReservationID = -1;
                res.DateArrival = pResDetails.StartDate;
                res.DateDeparture = pResDetails.EndDate;

                res.GroupName = pResDetails.GroupName;
                res.RateNameID = pResDetails.RateNameID;
                res.CustomRateID = pResDetails.CustomRateNameID;

                res.ProductID = roomDetails.ProductID;

                res.Adults = 0;
                res.Child1 = 0;
                res.Child2 = 0;
                res.Child3 = 0;

                res.UserID = pResDetails.ActiveUserID;
                res.ResponsibleUserID = pResDetails.ActiveUserID;

                res.ConfResID = masterRoomRes.ConfResID;
                res.AgentAsked = true;

                res.Is24Hours = masterRoomRes.Is24Hours;
                // The folio comes from the loaded master reservation, not directly from the
                // wizard's folio value.
                res.GroupReservationFolio = masterRoomRes.GroupReservationFolio;
                res.ChargeMaster = masterRoomRes.ChargeMaster;

                cnt = new SdlContact();

                // A new contact named after the group is created for each room, unless the venue
                // uses a single group contact and is not an Activities venue; then contact ID 1 is
                // used and nothing is created.
                if (SdlCache.ActiveVenue.SingleGroupContact == false || SdlCache.ActiveVenue.VenueType == "Activities")
                {
                    cnt.ContactID = -1;
                    cnt.Lastname = pResDetails.GroupName;
                    cnt.Save(pResDetails.ActiveUserID);
                }
                else
                {
                    cnt.ContactID = 1;
                }


                res.ContactID = cnt.ContactID;

                if (SdlCache.ActiveVenue.VenueType == "Activities")
                {
                    res.Adults = 1;
                }

                if (res.Save(pResDetails.ActiveUserID))
                {
                    SdlActivityLog.AddActivity("Room #" + SdhProducts.GetProductName(res.ProductID) + " Added to group " + res.GroupName,
                        Enums.ActivityCategory.Reservation, res.ReservationID, pResDetails.ActiveUserID);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns every group member's transactions to where they were first posted. The group's
        /// transactions are loaded once, and TransferResTrans runs for each active member in the
        /// venue. For a reservation without a group folio the member list stays null, so nothing
        /// moves, although its own transactions are still loaded.
        /// </summary>
        public static void TransferGroupResTrans(SdhReservation pReservation, int pActiveUserID)
        {
            List<SdhReservation> resRoomList = null;
            List<SdhTransaction> allTrans = null;

            SdhTransaction st = new SdhTransaction(Enums.TransactionTypes.Income);

            if (pReservation.GroupReservationFolio > 0)
            {
                allTrans = SdhTransaction.GetResGroupTrans(pReservation.GroupReservationFolio, true);
            }
            else
            {
                allTrans = SdhTransaction.GetResGroupTrans(pReservation.ReservationID, false);
            }

            if (pReservation.GroupReservationFolio > 0)
            {
                resRoomList = SdhGroupReservation.GetGroupResers(pReservation.GroupReservationFolio);
            }

            if (resRoomList != null)
            {
                for (int i = 0; i < resRoomList.Count; i++)
                {
                    TransferResTrans(allTrans, resRoomList[i], pActiveUserID);
                }
            }
        }

        /// <summary>
        /// Single-reservation version: loads the group's transactions when the reservation is
        /// grouped, or its own otherwise, and moves back those that originated on pReservation.
        /// </summary>
        public static void TransferResTrans(SdhReservation pReservation, int pActiveUserID)
        {
            List<SdhTransaction> allTrans = null;

            SdhTransaction st = new SdhTransaction(Enums.TransactionTypes.Income);

            if (pReservation.GroupReservationFolio > 0)
            {
                allTrans = SdhTransaction.GetResGroupTrans(pReservation.GroupReservationFolio, true);
            }
            else
            {
                allTrans = SdhTransaction.GetResGroupTrans(pReservation.ReservationID, false);
            }

            TransferResTrans(allTrans, pReservation, pActiveUserID);
        }

        /// <summary>
        /// Moves a transaction to pRes when it currently sits on another reservation, was first
        /// posted on pRes and is not invoiced. An uninvoiced line posted on 501 and now on master
        /// 500 goes back to 501, while one already on 501, or posted on 502, is left alone. A null
        /// list does nothing.
        /// </summary>
        public static void TransferResTrans(List<SdhTransaction> pAllTrans, SdhReservation pRes, int pActiveUserID)
        {
            if (pAllTrans != null)
            {
                for (int j = 0; j < pAllTrans.Count; j++)
                {
                    if ((pAllTrans[j].ReservationID != pRes.ReservationID) && (pAllTrans[j].OriginalReservationID == pRes.ReservationID) && !(SdhTransaction.IsInvoiced(pAllTrans[j].TransactionID)))
                    {
                        SdhTransaction.TransferTrans(pAllTrans[j].TransactionID, pRes.ReservationID, pActiveUserID);
                    }
                }
            }
        }

        /// <summary>
        /// No-show variant of RemoveFromGroup, without the security, pax and CRS checks. It refuses
        /// a conference-locked reservation, a master room with other members, and a reservation
        /// with invoiced transactions. Otherwise it moves transactions back, clears the group name
        /// and folio, and saves through the static SdhReservation.Save with true as the third
        /// argument. Result is set to true before the save and does not depend on what the save
        /// returns.
        /// </summary>
        public static Structs.ResponseStruct NoShowRemoveFromGroup(SdhReservation pReservation, int pActiveUserID)
        {
            Structs.ResponseStruct retVal = new Structs.ResponseStruct() { ID = pReservation.ReservationID, Result = true, MessageText = string.Empty, CaptionText = string.Empty };
            if (SdhReservation.IsDisableRemoveFromGroup(pReservation.ConfResID))
            {
                retVal.MessageText = "Reservation locked in conference system !";
                retVal.Result = false;
                return retVal;
            }
            if (pReservation.ReservationID == pReservation.GroupReservationFolio)
            {
                List<int> groupRess = SdhGroupReservation.GetGroupProducts(pReservation.GroupReservationFolio);
                if (groupRess != null)
                {
                    if (groupRess.Count > 1)
                    {
                        retVal.MessageText = "Cannot remove the Master Room of this group !";
                        retVal.Result = false;
                        return retVal;
                    }
                }
            }
            // Both invoice refusals give the same message text.
            if (SdhInvoice.GetInvoiceIDOnReservation(pReservation.ReservationID, false) <= 0)
            {
                if (!SdhInvoice.IsResTransInvoiced(pReservation.ReservationID, pReservation.GroupReservationFolio, pReservation.ConfResID))
                {
                    TransferResTrans(pReservation, pActiveUserID);

                    pReservation.GroupName = "";
                    pReservation.GroupReservationFolio = -1;

                    retVal.Result = true;

                    SdhReservation.Save(pReservation, pActiveUserID, true);

                    return retVal;
                }
                else
                {
                    retVal.MessageText = "There are transactions from the selected reservation that are on an invoice. Please cancel the invoice before removing the reservation from this group";
                    retVal.Result = false;
                    return retVal;
                }
            }
            else
            {
                retVal.MessageText = "There are transactions from the selected reservation that are on an invoice. Please cancel the invoice before removing the reservation from this group";
                retVal.Result = false;
                return retVal;
            }
        }

        /// <summary>
        /// Handles a group no-show. Transactions return to each member's own folio, and the other
        /// active members are marked no-show and then cancelled via ChangeGroupVals. pReservation
        /// gets NoShow and cancelled status in memory only, so the caller must save it. The
        /// response ID carries the new status, not a reservation ID. Any exception is logged at
        /// production level and swallowed, leaving Result true.
        /// </summary>
        public static Structs.ResponseStruct NoShowGroupResult(SdhReservation pReservation, int pActiveUserID)
        {
            Structs.ResponseStruct retVal = new Structs.ResponseStruct() { ID = pReservation.ReservationStatusID, Result = true, MessageText = string.Empty, CaptionText = string.Empty };
            try
            {
                TransferGroupResTrans(pReservation, pActiveUserID);
                pReservation.NoShow = true;
                retVal.Result = true;

                // Passing the reservation's own ID excludes it from the database update; its flag
                // was set on the object above.
                SdhGroupReservation.ChangeGroupNoShow(pReservation.ReservationID, pReservation.GroupReservationFolio, true);

                pReservation.ReservationStatusID = SBase.enumReservationStatus.CancelledResCode;
                retVal.ID = pReservation.ReservationStatusID;

                // pChange false leaves AgentAsked unchanged, and user -1 skips the activity log;
                // ChangeGroupVals also refreshes availability for the group.
                SdhGroupReservation.ChangeGroupVals(pReservation.ReservationID, pReservation.GroupReservationFolio,
                    "ReservationStatusID", SBase.enumReservationStatus.CancelledResCode, false, -1);

            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Production);
            }
            return retVal;
        }

        #endregion

        #region Reservation Move

        /// <summary>
        /// Lists the other active members of pRes's group in the active venue, each with its
        /// guest's title, name and surname; pRes itself is skipped.
        /// </summary>
        public static List<Structs.ReservationMoveDetail> ReservationMoveContactDetails(SdhReservation pRes, int pActiveUserID)
        {
            int resid, contid;

            string sqlQuery;

            List<Structs.ReservationMoveDetail> retVal = new List<Structs.ReservationMoveDetail>();
            Structs.ReservationMoveDetail mDetails = new Structs.ReservationMoveDetail();

            try
            {
                sqlQuery = "SELECT ReservationID,ContactID FROM SdReservations WHERE Group_ReservationID=" + pRes.GroupReservationFolio.ToString() +
                    " AND VenueID=" + SdlCache.ActiveVenue.VenueID.ToString() + " AND IsActive=" + SBase.Utils.SQLBoolean(true);
                using (SqlConnection cnn = SBase.Utils.newConnection())
                {
                    cnn.Open();
                    using (SqlCommand cmd = new SqlCommand(sqlQuery, cnn))
                    {
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                resid = SBase.Utils.SQLGetId(rdr, 0);
                                contid = SBase.Utils.SQLGetId(rdr, 1);

                                if (resid != pRes.ReservationID)
                                {
                                    mDetails = new Structs.ReservationMoveDetail();
                                    mDetails.ReservationID = resid;
                                    // The full title, name and surname text is stored in the
                                    // Firstname field.
                                    mDetails.Firstname = SdlContact.GetTitleNameSurname(contid);
                                    retVal.Add(mDetails);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load group reservations", ex);
            }

            return retVal;
        }

        /// <summary>
        /// Finds products a reservation can be copied into. It pairs the per-product reservation
        /// counts with SdlCache.Products by position. It keeps products with no bookings in the
        /// date range that are active, not hidden, of a 24-hour product type, and whose type is
        /// non-accommodation in the active venue. Errors are logged, and the list built so far is
        /// returned.
        /// </summary>
        public static List<Structs.LoadRoomsDataTable> ReservationCopyLoadRooms(Structs.ReservationCopyloadParams pDate)
        {
            int roomcount;
            int curProdID = -1;

            List<int> allProductCounts;
            List<Structs.LoadRoomsDataTable> retVal = new List<Structs.LoadRoomsDataTable>();

            try
            {
                allProductCounts = SdlCache.ActiveVenue.CountReservationsOnAllProducts(pDate.ArrivalDate, pDate.DepartureDate, "", "", -1);
                if (allProductCounts != null)
                {
                    for (roomcount = 0; roomcount < allProductCounts.Count; roomcount++)
                    {
                        Structs.LoadRoomsDataTable mDetails = new Structs.LoadRoomsDataTable();
                        // Counts beyond the end of SdlCache.Products are skipped by the index
                        // check, so each count is only compared with the product at the same
                        // position.
                        if (roomcount < SdlCache.Products.Count && allProductCounts[roomcount] == 0 && SdlCache.Products[roomcount].IsActive == true && SdlCache.Products[roomcount].IsHidden == false &&
                             SdhProductTypes.getProductType(SdlCache.Products[roomcount].ProductTypeID).Is24Hours == true)
                        {
                            curProdID = SdlCache.Products[roomcount].ProductID;

                            foreach (SdhProductType pType in SdlCache.ProductTypes)
                            {
                                if (pType.ProductTypeID == SdlCache.Products[roomcount].ProductTypeID)
                                {
                                    if (pType.ProductTypeType == Enums.ProductTypeTypes.NonAccommodation && pType.VenueID == SdlCache.ActiveVenue.VenueID)
                                    {
                                        mDetails.ProductDisplayName = SdhProducts.GetProductName(curProdID) + " - " + SdhProducts.GetProductDescription(curProdID);
                                        mDetails.prodID = curProdID;
                                        retVal.Add(mDetails);
                                    }
                                    // The search stops at the first product type with a matching
                                    // ID, whether or not that type qualified.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Production);
            }
            return retVal;
        }

        /// <summary>
        /// Returns what SdhReservation.Save reports; CopyReservation calls it to save the copy.
        /// </summary>
        public static bool SaveCopyRes(ref SdhReservation pRes, int pActiveUserID)
        {
            return pRes.Save(pActiveUserID);
        }

        /// <summary>
        /// Creates a new reservation on pProdID for the given dates, copying times, pax, reference
        /// IDs, texts, contacts and rate name from pRes, and resets CRSFolio to -1. On success the
        /// response carries the new reservation's ID. Errors are logged and give Result false.
        /// </summary>
        public static Structs.ResponseStruct CopyReservation(SdhReservation pRes, string pArrivalDate, string pDepartureDate, int pProdID, bool pAddResToGroup, int pActiveUserID)
        {
            Structs.ResponseStruct retVal = new Structs.ResponseStruct() { ID = pRes.ReservationID, Result = true, MessageText = string.Empty, CaptionText = string.Empty };

            try
            {
                SdhReservation newRes = new SdhReservation();
                newRes.ProductID = pProdID;

                // Dates arrive as text and are parsed with Convert.ToDateTime under the current
                // culture.
                newRes.DateArrival = Convert.ToDateTime(pArrivalDate);
                newRes.DateDeparture = Convert.ToDateTime(pDepartureDate);
                newRes.ETA = pRes.ETA;
                newRes.ETD = pRes.ETD;
                newRes.Adults = pRes.Adults;
                newRes.Child1 = pRes.Child1;
                newRes.Child2 = pRes.Child2;
                newRes.Child3 = pRes.Child3;
                newRes.ResTypeID = pRes.ResTypeID;
                newRes.ResReasonID = pRes.ResReasonID;
                newRes.ReferalID = pRes.ReferalID;
                newRes.IsTentative = pRes.IsTentative;
                newRes.Voucher = pRes.Voucher;
                newRes.ContactID = pRes.ContactID;
                newRes.OtherAccID = pRes.OtherAccID;
                newRes.BookedByContactID = pRes.BookedByContactID;
                newRes.AgentID = pRes.AgentID;
                newRes.AgentID2 = pRes.AgentID2;
                newRes.AgentAsked = pRes.AgentAsked;
                newRes.PaymentContactID = pRes.PaymentContactID;
                newRes.MarketCatID = pRes.MarketCatID;
                newRes.UserText1 = pRes.UserText1;
                newRes.ReservationText3ID = pRes.ReservationText3ID;
                newRes.UserText3 = pRes.UserText3;
                newRes.IntTourOperatorID = pRes.IntTourOperatorID;
                newRes.InterNationalGroundHandler = pRes.InterNationalGroundHandler;
                newRes.Remarks = pRes.Remarks;

                foreach (SdlContact resContact in pRes.Contacts)
                {
                    newRes.AddContact(resContact.ContactID, resContact.HaveAccount);
                }


                newRes.RateNameID = pRes.RateNameID;

                newRes.CRSFolio = -1;

                // Joining the source's group copies its folio and name; a checked-in source yields
                // a due-in copy, and any other status is copied as it is.
                if (pAddResToGroup)
                {
                    newRes.GroupReservationFolio = pRes.GroupReservationFolio;
                    newRes.GroupName = pRes.GroupName;

                    if (pRes.ReservationStatusID == SBase.enumReservationStatus.CheckedInCode)
                    {
                        newRes.ReservationStatusID = (int)SBase.enumReservationStatus.DueInCode;
                    }
                    else
                    {

                        newRes.ReservationStatusID = pRes.ReservationStatusID;
                    }

                    // In the group case the copy shares the source's custom rate record rather
                    // than getting its own.
                    if (newRes.RateNameID == 1) //CustomRate
                    {
                        newRes.CustomRateID = pRes.CustomRateID;
                    }

                }
                else
                {
                    // Outside the group, the copy is saved first. A custom rate is then cloned
                    // from the source by clearing its ID and saving, and the new ID is attached;
                    // the save below stores that ID, so this path saves the copy twice.
                    if (SaveCopyRes(ref newRes, pActiveUserID))
                    {
                        if (newRes.RateNameID == 1) //CustomRate
                        {
                            SdhCustomRate customRate = new SdhCustomRate(pRes.CustomRateID);
                            customRate.CustomRateID = -1;
                            customRate.Save();
                            newRes.CustomRateID = customRate.CustomRateID;
                        }
                    }
                }

                // The ID in the response switches from the source to the new reservation only when
                // this save succeeds.
                if (SaveCopyRes(ref newRes, pActiveUserID) == true)
                {
                    SdlActivityLog.AddActivity("User copied from reservation folio(" + pRes.ReservationID.ToString() + ") to reservation folio(" + newRes.ReservationID.ToString() + ")",
                        Enums.ActivityCategory.Reservation, newRes.ReservationID, pActiveUserID);

                    retVal.ID = newRes.ReservationID;
                    retVal.Result = true;

                    return retVal;
                }
                else
                {
                    retVal.Result = false;
                    retVal.MessageText = "Reservation could not be saved !";
                    return retVal;
                }

            }
            catch (Exception ex)
            {
                // An exception is logged and the result is set to false.
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Production);
                retVal.Result = false;
                retVal.MessageText = "Reservation could not be saved !";
            }

            return retVal;
        }
        #endregion
        #endregion
    }
}
