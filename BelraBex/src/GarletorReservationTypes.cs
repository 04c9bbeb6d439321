/*
 * Reads reservation types from the GarletorReservationTypes table. LoadAll returns every row,
 * active or not, ordered by Code, and SdlReservationType.Save uses it to refresh
 * GarletorCache.ResTypes. GetType fetches one row by id. When nothing matches, GetType returns a
 * fresh object with id -1 rather than null, so callers detect a miss by checking the id.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    public class SdlReservationTypes
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SdlReservationTypes()
        {
        }
        /// <summary>
        /// Loads all the reservation types
        /// </summary>
        /// <returns>The reservation types ordered by code</returns>
        public static List<GarletorReservationType> LoadAll()
        {
            // The query does not filter on IsActive, so inactive types appear in the list too.
            String sQry = "SELECT ReservationTypeID,IsActive,Code,Description,IsComplimentary FROM GarletorReservationTypes ORDER BY Code";
            SqlCommand oCom;
            SqlDataReader objReader;
            SqlConnection oConn = Utils.newConnection();

            List<GarletorReservationType> oResTypes = new List<GarletorReservationType>();
            try
            {
                oCom = new SqlCommand(sQry, oConn);
                oConn.Open();
                objReader = oCom.ExecuteReader();
                while (objReader.Read())
                {
                    GarletorReservationType oResType = new GarletorReservationType();

                    oResType.ReservationTypeID = Utils.SQLGetId(objReader, 0);
                    oResType.IsActive = objReader.GetBoolean(1);
                    // Code is read without a null check, unlike Description in the next column.
                    // SdlReservationType.Save always writes a non-null code, an empty string at
                    // the least.
                    oResType.Code = objReader.GetString(2);
                    oResType.Description = objReader.IsDBNull(3) ? "" : objReader.GetString(3);
                    oResType.IsComplimentary = objReader.GetBoolean(4);
                    oResTypes.Add(oResType);
                }
                objReader.Close();
                oCom.Connection.Close();
            }
            catch (Exception ex)
            {
                // Only an opened connection is closed before the error is wrapped, and nothing is
                // logged on this path.
                if (oConn.State == ConnectionState.Open)
                {
                    oConn.Close();
                }
                throw (new Exception("Could not load Reservation Types", ex));
            }
            return oResTypes;
        }
        /// <summary>
        /// Loads the reservation type definition
        /// </summary>
        /// <returns>The reservation type, or a new one if not found</returns>
        internal static GarletorReservationType GetType(int pResTypeID)
        {
            SqlDataReader objReader;
            SqlConnection oConn = Utils.newConnection();

            // This default object is returned untouched when no row matches, so a missing id
            // yields ReservationTypeID -1 and IsActive true, as set by the constructor.
            GarletorReservationType oResType = new GarletorReservationType();
            try
            {
                string sQry = "SELECT ReservationTypeID,IsActive,Code,Description,IsComplimentary FROM GarletorReservationTypes WHERE ReservationTypeID=" + pResTypeID.ToString();
                
                SqlCommand oCom = new SqlCommand(sQry, oConn);
                oConn.Open();
                objReader = oCom.ExecuteReader();
                // The filter is on the id and only the first row is read; for example, GetType(12)
                // with no row 12 returns the default object.
                if (objReader.Read())
                {
                    // A second instance replaces the default, so the returned object holds only
                    // values read from the row.
                    oResType = new GarletorReservationType();

                    oResType.ReservationTypeID = Utils.SQLGetId(objReader, 0);
                    oResType.IsActive = objReader.GetBoolean(1);
                    oResType.Code = objReader.GetString(2);
                    oResType.Description = objReader.IsDBNull(3) ? "" : objReader.GetString(3);
                    oResType.IsComplimentary = objReader.GetBoolean(4);
                }
                objReader.Close();
                oCom.Connection.Close();
            }
            catch (Exception ex)
            {
                if (oConn.State == ConnectionState.Open)
                {
                    oConn.Close();
                }
                throw new Exception("Could not load Reservation Type", ex);
            }
            return oResType;
        }
    }
}
