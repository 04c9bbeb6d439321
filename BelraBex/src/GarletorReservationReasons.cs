/*
 * Looks up, creates and lists rows in the GarletorReservationReasons table. GetResReasonID turns a
 * description into an id: it inserts a new active row when none matches and reactivates an
 * inactive match, so any id it returns belongs to an active row. GetResReasonDescription goes the
 * other way for a single id. LoadAll reads every reason, or one when given a positive id, into the
 * objects that SdlReservationReason.Save places in GarletorCache.ReservationReasons.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    public class SdlReservationReasons
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SdlReservationReasons()
        {
        }

        /// <summary>
        /// Gets the id of the reservation reason with the given description, creating or reactivating it if required
        /// </summary>
        /// <returns>The reservation reason id</returns>
        public static int GetResReasonID(string pDescription)
        {
            string sQry;
            int iResReasonID = -1;
            // This defaults to false but is only consulted when a row was found, because the
            // not-found test runs first.
            bool bIsActive = false;
            try
            {
                // check if it exists
                sQry = "SELECT ReservationReasonID,IsActive FROM GarletorReservationReasons (NOLOCK) WHERE Description = @Description";
                // One connection serves the lookup and any insert or update that follows. The
                // reader is disposed before the next command runs, which a single connection
                // needs.
                using (SqlConnection oConn = Utils.newConnection())
                {
                    oConn.Open();
                    using (SqlCommand oCom = new SqlCommand(sQry, oConn))
                    {
                        // A null description is searched as an empty string, so null and "" map to
                        // the same row.
                        oCom.Parameters.AddWithValue("@Description", pDescription ?? "");
                        using (SqlDataReader objReader = oCom.ExecuteReader())
                        {
                            // When several rows share a description, only the first returned row
                            // is used.
                            if (objReader.Read())
                            {
                                iResReasonID = Utils.SQLGetId(objReader, 0);
                                bIsActive = objReader.GetBoolean(1);
                            }
                        }
                    }
                    // An id of zero or below counts as not found, which covers the -1 default left
                    // when no row matched.
                    if (iResReasonID <= 0)
                    {
                        // create it
                        // get the next id
                        iResReasonID = GarletorSequence.GetNextValue("GarletorReservationReasons");
                        // For example, a description with no row gets the next
                        // GarletorReservationReasons sequence value and is inserted with IsActive
                        // true under that id.
                        sQry = "INSERT INTO GarletorReservationReasons " +
                                "(ReservationReasonID,IsActive,Description) VALUES (" +
                                Utils.SQLSetIdStr(iResReasonID) + "," + Utils.SQLBoolean(true) + ",@Description)";
                        using (SqlCommand oCom = new SqlCommand(sQry, oConn))
                        {
                            oCom.Parameters.AddWithValue("@Description", pDescription ?? "");
                            oCom.ExecuteNonQuery();
                        }
                    }
                    else if (!bIsActive)
                    {
                        // should actually be reactivated
                        sQry = "UPDATE GarletorReservationReasons SET " +
                           "IsActive=" + Utils.SQLBoolean(true) + "," +
                           "Description =@Description" +
                           " WHERE ReservationReasonID =" + iResReasonID.ToString();
                        // Reactivation sets IsActive to true and writes back the same description
                        // that was looked up, leaving the id unchanged. An active match skips both
                        // branches and just returns its id.
                        using (SqlCommand oCom = new SqlCommand(sQry, oConn))
                        {
                            oCom.Parameters.AddWithValue("@Description", pDescription ?? "");
                            oCom.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from the sequence, is wrapped and rethrown; unlike
                // LoadAll, nothing is logged here.
                throw new Exception("Could not get Reservation ReasonID", ex);
            }
            return iResReasonID;
        }
        /// <summary>
        /// Gets the description of the given reservation reason
        /// </summary>
        /// <returns>The description, or empty if not found</returns>
        public static string GetResReasonDescription(int pReasonID)
        {
            string sQry;
            string sDesc = string.Empty;
            try
            {
                // check if it exists
                sQry = "SELECT Description,IsActive FROM GarletorReservationReasons (NOLOCK) WHERE ReservationReasonID = " + pReasonID.ToString();
                using (SqlConnection oConn = Utils.newConnection())
                {
                    oConn.Open();
                    using (SqlCommand oCom = new SqlCommand(sQry, oConn))
                    {
                        using (SqlDataReader objReader = oCom.ExecuteReader())
                        {
                            // Only Description is used even though IsActive is selected, so
                            // inactive reasons still return their text. An unknown id leaves the
                            // empty default.
                            if (objReader.Read())
                            {
                                sDesc = Utils.SQLGetString(objReader, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not get Reservation Reason description", ex);
            }
            return sDesc;
        }

        /// <summary>
        /// Loads the reservation reasons 
        /// </summary>
        /// <returns>The reservation reasons ordered by description</returns>
        public static List<GarletorReservationReason> LoadAll(int pReservationReasonID = -1)
        {
            string sQry = "SELECT ReservationReasonID,IsActive,Description FROM GarletorReservationReasons";
            // Only a positive id narrows the query. The default of -1, or any id of zero or below,
            // returns every reason; LoadAll(4), for example, returns a list holding just the rows
            // with id 4.
            if (pReservationReasonID > 0)
            {
                sQry += " WHERE ReservationReasonID = " + pReservationReasonID.ToString();
            }
            sQry += " ORDER BY Description";
            SqlCommand oCom;
            SqlDataReader objReader;
            SqlConnection oConn = Utils.newConnection();

            List<GarletorReservationReason> oResReasons = new List<GarletorReservationReason>();
            try
            {
                oCom = new SqlCommand(sQry, oConn);
                oConn.Open();
                objReader = oCom.ExecuteReader();
                while (objReader.Read())
                {
                    GarletorReservationReason oResReason = new GarletorReservationReason();

                    oResReason.ReservationReasonID = Utils.SQLGetId(objReader, 0);
                    oResReason.IsActive = objReader.GetBoolean(1);
                    // A null description becomes an empty string, and the SQL ORDER BY gives the
                    // list its order by description.
                    oResReason.Description = objReader.IsDBNull(2) ? "" : objReader.GetString(2);
                    oResReasons.Add(oResReason);
                }
                objReader.Close();
                oCom.Connection.Close();
            }
            catch (Exception ex)
            {
                // Only an opened connection is closed. The error is then logged and rethrown
                // wrapped.
                if (oConn.State == ConnectionState.Open)
                {
                    oConn.Close();
                }
                Utils.WriteLog(ex, Utils.LogType.Unexpected);
                throw (new Exception("Could not load Reservation Reasons", ex));
            }
            return oResReasons;
        }
    }
}
