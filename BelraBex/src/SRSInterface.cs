/*
 * Keeps SdAvailability rows that point at reservations in SdReservations. ResendSRSReservations
 * and ResendConfReservations select the active venue's 24-hour, non-conference reservations that
 * departed no earlier than two months ago, then pass their IDs to AddAvail, which inserts one
 * SdAvailability row per ID keyed by a value from SdlSequence. RemoveAvail deletes one row per
 * call, and GetSRSReservations reads back the reservation IDs that have rows. SetSRSID stores an
 * external folio number in CRSFolio, which the AvailResetStruct overload of AddAvail later matches
 * through SdhReservation.ResetCRSIDs. Each method opens its own connection and rethrows failures
 * wrapped in an Exception with a fixed message.
 */
using SBase;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;

namespace BelraBex
{
    public class SRSInterface
    {
        /// <summary>
        /// Collects the IDs of active, 24-hour reservations for SdlCache.ActiveVenue that are
        /// neither conference rooms nor conferences and depart on or after the cutoff, then queues
        /// them through AddAvail(List&lt;int&gt;) once the reader and connection are closed.
        /// AddAvail runs outside the try block, so its errors surface as "Could not add
        /// availability" and are not rewrapped here.
        /// </summary>
        public static void ResendSRSReservations()
        {
            SqlDataReader DR;
            var conn = Utils.newConnection();
            var list = new List<int>();

            try
            {
                var sql = @"SELECT SdReservations.ReservationID FROM SdReservations " +
                          @"WHERE " +
                          @"SdReservations.IsActive=@IsActive AND " +
                          @"SdReservations.VenueID=@VenueID AND " +
                          @"SdReservations.Is24Hours=@Is24Hours AND " +
                          @"SdReservations.IsConfRoom=@IsConfRoom AND " +
                          @"SdReservations.IsConference=@IsConference AND " +
                          @"SdReservations.DateDepart>=@DateDepart";
                conn.Open();
                var CMD = new SqlCommand(sql, conn);

                CMD.Parameters.Add("@IsActive", System.Data.SqlDbType.Bit).Value = Utils.SQLSetBoolParm(true);
                CMD.Parameters.Add("@VenueID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(SdlCache.ActiveVenue.VenueID);
                CMD.Parameters.Add("@Is24Hours", System.Data.SqlDbType.Bit).Value = Utils.SQLSetBoolParm(true);
                CMD.Parameters.Add("@IsConfRoom", System.Data.SqlDbType.Bit).Value = Utils.SQLSetBoolParm(false);
                CMD.Parameters.Add("@IsConference", System.Data.SqlDbType.Bit).Value = Utils.SQLSetBoolParm(false);
                // The cutoff is midnight two months before today; AddMonths clamps the day, so
                // running on day 31 of a month whose month two back has 30 days gives day 30 of
                // that month.
                CMD.Parameters.Add("@DateDepart", System.Data.SqlDbType.DateTime).Value = DateTime.Today.AddMonths(-2).Date;

                using (DR = CMD.ExecuteReader())
                {
                    while (DR.Read())
                        list.Add(Utils.SQLGetId(DR, 0));

                    DR.Close();
                    conn.Close();
                }
            }
            catch (Exception E)
            {
                // This path covers failures in Open, ExecuteReader or Read, where the Close inside
                // the using block was never reached; the original error is kept as InnerException.
                if (conn.State!= ConnectionState.Closed)
                    conn.Close();

                throw new Exception(@"Could not get web reservations", E);
            }

            AddAvail(list);
        }

        /// <summary>
        /// Follows the same flow as ResendSRSReservations, but matches on Conf_ReservationID equal
        /// to pConfResID instead of IsActive, so inactive reservations linked to that value are
        /// queued as well.
        /// </summary>
        public static void ResendConfReservations(int pConfResID)
        {
            SqlDataReader DR;
            var conn = Utils.newConnection();
            var list = new List<int>();

            try
            {
                var sql = @"SELECT SdReservations.ReservationID FROM SdReservations " +
                          @"WHERE " +
                          @"SdReservations.Conf_ReservationID=@Conf_ReservationID AND " +
                          @"SdReservations.VenueID=@VenueID AND " +
                          @"SdReservations.Is24Hours=@Is24Hours AND " +
                          @"SdReservations.IsConfRoom=@IsConfRoom AND " +
                          @"SdReservations.IsConference=@IsConference AND " +
                          @"SdReservations.DateDepart>=@DateDepart";
                conn.Open();
                var CMD = new SqlCommand(sql, conn);

                CMD.Parameters.Add("@Conf_ReservationID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(pConfResID);
                CMD.Parameters.Add("@VenueID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(SdlCache.ActiveVenue.VenueID);
                CMD.Parameters.Add("@Is24Hours", System.Data.SqlDbType.Bit).Value = Utils.SQLSetBoolParm(true);
                CMD.Parameters.Add("@IsConfRoom", System.Data.SqlDbType.Bit).Value = Utils.SQLSetBoolParm(false);
                CMD.Parameters.Add("@IsConference", System.Data.SqlDbType.Bit).Value = Utils.SQLSetBoolParm(false);
                CMD.Parameters.Add("@DateDepart", System.Data.SqlDbType.DateTime).Value = DateTime.Today.AddMonths(-2).Date;

                using (DR = CMD.ExecuteReader())
                {
                    while (DR.Read())
                        list.Add(Utils.SQLGetId(DR, 0));

                    DR.Close();
                    conn.Close();
                }
            }
            catch (Exception E)
            {
                if (conn.State != ConnectionState.Closed)
                    conn.Close();

                throw new Exception("Could not get web reservations", E);
            }

            AddAvail(list);
        }

        /// <summary>
        /// Clears CRS links for the given entries, then queues their PMS reservations, and returns
        /// the result of AddAvail(List&lt;int&gt;). Both steps use only IDs above zero.
        /// </summary>
        public static bool AddAvail(List<Structs.AvailResetStruct> pAvailReset)
        {
            if (SdlCache.ListIsNullOrEmpty(pAvailReset))
                return false;

            string strFolioIDs;

            if (pAvailReset.Exists(A => A.CRS_ReservationID > 0))
            {
                // CRS IDs 12, 0 and 34 give "12,34", which becomes the IN list of the WHERE clause
                // passed to ResetCRSIDs.
                strFolioIDs = string.Join(",", pAvailReset.Where(A => A.CRS_ReservationID > 0).Select(A => A.CRS_ReservationID.ToString()).ToArray());

                strFolioIDs = strFolioIDs.Replace(",,", ",");

                SdhReservation.ResetCRSIDs($@" WHERE CRSFolio IN ( {strFolioIDs} )");
            }

            var PMSIDList = new List<int>();

            // Keeps positive PMS IDs once each, in first-seen order: 5, 5, 0, 7 gives [5, 7]. If
            // none remain, the call returns false even though CRS IDs may already have been reset.
            for (int i = 0; i < pAvailReset.Count; i++)
            {
                if (pAvailReset[i].PMS_ReservationID > 0 && !PMSIDList.Contains(pAvailReset[i].PMS_ReservationID))
                    PMSIDList.Add(pAvailReset[i].PMS_ReservationID);
            }

            return AddAvail(PMSIDList);
        }

        /// <summary>
        /// Inserts one SdAvailability row per ID on a single shared connection. It returns true
        /// only if every attempted insert reports a row. A null or empty input returns false
        /// without touching the database. Duplicate IDs produce duplicate rows.
        /// </summary>
        public static bool AddAvail(List<int> pResIDs)
        {
            if (SdlCache.ListIsNullOrEmpty(pResIDs))
                return false;

            bool bolSuccess = true;
            try
            {
                var sql = @"INSERT INTO SdAvailability (AvailabilityID,ReservationID) VALUES (@AvailabilityID,@ReservationID)";

                using (var conn = Utils.newConnection())
                {
                    foreach (var id in pResIDs)
                    {
                        // Each ID draws its own sequence value. A value of zero or less skips that
                        // ID without inserting and without setting bolSuccess to false.
                        var availID = SdlSequence.GetNextValue(@"SdAvailability");
                        if (availID > 0)
                        {
                            using (var CMD = new SqlCommand(sql, conn))
                            {
                                CMD.Parameters.Add("@AvailabilityID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(availID);
                                CMD.Parameters.Add("@ReservationID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(id);

                                // The connection opens on the first insert and is reused for the
                                // rest; the using block disposes it.
                                if (conn.State == ConnectionState.Closed)
                                    conn.Open();

                                // A failed insert marks the batch as failed, but the loop
                                // continues with later IDs.
                                if (CMD.ExecuteNonQuery() <= 0)
                                    bolSuccess = false;
                            }
                        }
                    }
                }
            }
            catch (Exception E)
            {
                throw new Exception(@"Could not add availability", E);
            }

            return bolSuccess;
        }

        /// <summary>
        /// Inserts a single SdAvailability row for pResID and ignores IDs of zero or less. Only a
        /// negative sequence value is rejected here, whereas the list overload also skips zero.
        /// </summary>
        public static void AddAvail(int pResID)
        {
            if (pResID <= 0)
                return;

            var conn = Utils.newConnection();

            try
            {
                var sql = @"INSERT INTO SdAvailability (AvailabilityID,ReservationID) VALUES (@AvailabilityID,@ReservationID)";
                conn.Open();
                var availID = SdlSequence.GetNextValue(@"SdAvailability");
                if (availID < 0)
                    throw new Exception(@"SdAvailability Error: Availability Sequence returned -1");

                var CMD = new SqlCommand(sql, conn);
                CMD.Parameters.Add("@AvailabilityID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(availID);
                CMD.Parameters.Add("@ReservationID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(pResID);

                CMD.ExecuteNonQuery();
                conn.Close();
            }
            catch (Exception E)
            {
                if (conn.State != ConnectionState.Closed)
                    conn.Close();

                throw new Exception(@"Could not add availability", E);
            }
        }

        /// <summary>
        /// TOP(1) removes at most one row per call, so each call undoes one AddAvail insert: with
        /// three rows for reservation 42, one call leaves two. A call where no row matches
        /// completes without error.
        /// </summary>
        public static void RemoveAvail(int pResID)
        {
            if (pResID <= 0)
                return;

            var conn = Utils.newConnection();

            try
            {
                conn.Open();
                var CMD = @"DELETE TOP(1) FROM SdAvailability WHERE ReservationID=" + pResID.ToString();
                var SC = new SqlCommand(CMD, conn);

                SC.ExecuteNonQuery();
                conn.Close();
            }
            catch (Exception E)
            {
                if (conn.State != ConnectionState.Closed)
                    conn.Close();

                throw new Exception(@"Could not remove availability", E);
            }
        }

        /// <summary>
        /// Writes pSRSResID into the reservation's CRSFolio, the value
        /// AddAvail(List&lt;AvailResetStruct&gt;) later matches. If either ID is zero or less,
        /// nothing is written.
        /// </summary>
        public static void SetSRSID(int pResID, int pSRSResID)
        {
            if (pResID <= 0 || pSRSResID <= 0)
                return;

            var conn = Utils.newConnection();

            try
            {
                var sql = @"UPDATE SdReservations SET CRSFolio=@CRSFolio WHERE ReservationID=@ReservationID";
                conn.Open();
                var CMD = new SqlCommand(sql, conn);

                CMD.Parameters.Add("@ReservationID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(pResID);
                CMD.Parameters.Add("@CRSFolio", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdStr(pSRSResID);

                CMD.ExecuteNonQuery();
                conn.Close();
            }
            catch (Exception E)
            {
                if (conn.State != ConnectionState.Closed)
                    conn.Close();

                throw new Exception(@"Could not update reservation SRS ID", E);
            }
        }

        /// <summary>
        /// Returns the ReservationID of each SdAvailability row whose reservation passes the same
        /// venue, 24-hour, conference and departure-cutoff filters as ResendSRSReservations.
        /// IsActive is not checked, and a reservation appears once per availability row.
        /// </summary>
        public static List<int> GetSRSReservations()
        {
            SqlDataReader DR;
            var conn = Utils.newConnection();
            var list = new List<int>();

            try
            {
                // NOLOCK reads take no shared locks, so rows from inserts or deletes that are not
                // yet committed can be returned.
                var sql = @"SELECT SdAvailability.ReservationID FROM SdAvailability (NOLOCK) " +
                          @"WHERE SdAvailability.ReservationID IN (" +
                          @"SELECT SdReservations.ReservationID FROM SdReservations (NOLOCK) " +
                          @"WHERE SdReservations.VenueID=" + SdlCache.ActiveVenue.VenueID.ToString() +
                          @" AND SdReservations.Is24Hours=" + Utils.SQLBoolean(true) +
                          @" AND SdReservations.IsConfRoom=" + Utils.SQLBoolean(false) +
                          @" AND SdReservations.IsConference=" + Utils.SQLBoolean(false) +
                          @" AND SdReservations.DateDepart>=@DateDepart)";
                conn.Open();
                var CMD = new SqlCommand(sql, conn);
                CMD.Parameters.Add("@DateDepart", System.Data.SqlDbType.DateTime).Value = DateTime.Today.AddMonths(-2).Date;
                using (DR = CMD.ExecuteReader())
                {
                    while (DR.Read())
                        list.Add(Utils.SQLGetId(DR, 0));

                    DR.Close();
                    conn.Close();
                }
            }
            catch (Exception E)
            {
                if (conn.State != ConnectionState.Closed)
                    conn.Close();

                throw new Exception(@"Could not get web reservations", E);
            }

            return list;
        }
    }
}
