/*
 * Stores an exchange rate, dated today, on one reservation or on every reservation of its group.
 * The rate and date are written to the passed reservation in memory before anything else, then
 * saved in a single UPDATE.
 */
using System;
using System.Collections.Generic;
using SBase;
using LanteLio;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace BelraBex {
    /// <summary>
    /// Summary description for ApplyExchangeRate.
    /// </summary>
    public class ApplyExchangeRate {

        public static bool SaveRateToReservation(ref SdhReservation pRes, bool pWholeGroup, decimal pRate) {
            string sqlStr = string.Empty;
            bool result = false;
            string idStr = string.Empty;
            SqlConnection sqlConn = Utils.newConnection();
            pRes.CurrencyRate = pRate;
            pRes.CurrencyDateTime = DateTime.Now.Date;
            List<int> idList;
            // When the group lookup returns no IDs, the method returns false without touching the
            // database, but pRes keeps the new values.
            if (!pWholeGroup) {
                idList = new List<int>();
                idList.Add(pRes.ReservationID);
            }
            else
                idList = SdhGroupReservation.GetResersFromGroupID(pRes.GroupReservationFolio);
            if (idList.Count <= 0)
                return false;
            try {
                idStr = string.Join(",", idList.Select(x => x.ToString()).ToArray());
                // The IDs are integers joined into the IN list. ExcludeLocalPricePDF is copied
                // from pRes to every reservation updated.
                sqlStr = "UPDATE SdReservations SET CurrencyRate=@CurrRate,CurrencyDateTime=@CurrDate,ExcludeLocalPricePDF=" + Utils.SQLBoolean(pRes.ExcludeLocalPricePDF) + " WHERE ReservationID IN (" + idStr + ")";
                sqlConn.Open();
                SqlCommand DBComm = new SqlCommand(sqlStr, sqlConn);
                DBComm.Parameters.Add("@CurrDate", System.Data.SqlDbType.DateTime).Value = DateTime.Now.Date;
                DBComm.Parameters.Add("@CurrRate", System.Data.SqlDbType.Decimal).Value = pRes.CurrencyRate;
                // True when at least one row was updated.
                result = DBComm.ExecuteNonQuery() > 0;
                sqlConn.Close();
            }
            catch (Exception e) {
                sqlConn.Close();
                // Any failure is thrown again with the IDs and rate added to the message.
                throw new Exception("Could not ApplyExchangeRate for ReservationIDs(" + idStr + "), Rate=" + pRate.ToString(), e);
            }
            finally {
                if (sqlConn.State == ConnectionState.Open)
                    sqlConn.Close();
            }
            return result;
        }
    }
}
