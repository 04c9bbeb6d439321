/*
 * Reads every venue id above zero from SdVenues and returns one SdlVenueInfo per id, in the order
 * the reader yields the rows. An empty result gives an empty list; on any failure the connection
 * is closed, the error is logged, and it is rethrown wrapped, with the original as the inner
 * exception.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections.Generic;

using SBase;

namespace BelraBex
{
    /// <summary>
    /// Summary description for SdlVenues.
    /// </summary>

    public class SdlVenues
    {
        #region CONSTRUCTORS
        public SdlVenues()
        {
        }
        #endregion

        #region METHODS

        public static List<SdlVenueInfo> LoadAll()
        {
            SqlCommand dbCmd;
            SqlDataReader dbRdr;
            SqlConnection SqlCon = Utils.newConnection();
            List<SdlVenueInfo> ret = new List<SdlVenueInfo>();

            try
            {
                // NOLOCK lets the read go ahead without waiting on locks, so rows from unfinished
                // writes can appear.
                dbCmd = new SqlCommand("SELECT VenueID FROM SdVenues WITH (NOLOCK) WHERE VenueID>0", SqlCon);
                SqlCon.Open();
                dbRdr = dbCmd.ExecuteReader();
                while (dbRdr.Read())
                    ret.Add(new SdlVenueInfo(Utils.SQLGetId(dbRdr, 0)));
                dbRdr.Close();
                dbCmd.Connection.Close();
                SqlCon.Close();
                return ret;
            }
            catch (Exception ex)
            {
                SqlCon.Close();
                Utils.WriteLog(ex, Utils.LogType.ERROR);
                throw new Exception("SdlVenue : Error in Venues table, could not read all Venues' details...", ex);
            }
        }

        #endregion
    }
}
