using System;
using System.Data;
using System.Data.SqlClient;
using SBase;

// Work that operations of the SelreDor data service ask of BelraBex and that no other file holds.
namespace BelraBex
{
    public partial class SdlUsers
    {
        /// <summary>
        /// Finds the user the CRS sync created for a CRS user name: the name is kept as the
        /// user's Lastname and the login name starts with pLoginPrefix ("CRS User"). Returns
        /// -1 when there is none.
        /// </summary>
        public static int CRSUserExist(string pName, string pLoginPrefix)
        {
            using (SqlConnection cn = Utils.newConnection())
            {
                SqlCommand cmd = new SqlCommand("SELECT TOP 1 UserID FROM SdUsers WHERE Lastname=@Lastname AND Username LIKE @LoginPrefix ORDER BY UserID", cn);
                cmd.Parameters.Add("@Lastname", SqlDbType.NVarChar).Value = pName ?? "";
                cmd.Parameters.Add("@LoginPrefix", SqlDbType.NVarChar).Value = (pLoginPrefix ?? "") + "%";
                cn.Open();
                object result = cmd.ExecuteScalar();
                return (result == null || result == DBNull.Value) ? -1 : Convert.ToInt32(result);
            }
        }
    }

    public partial class SdlVenueInfo
    {
        /// <summary>
        /// Stores the server program's interface switches (survey and Majestic) on this venue.
        /// </summary>
        public void UpdateVenueInfoPMS(bool pSurveyInterfaceActive, bool pMajesticActive)
        {
            using (SqlConnection cn = Utils.newConnection())
            {
                SqlCommand cmd = new SqlCommand("UPDATE SdVenues SET ActivateSurveyInterface=@Survey, ActivateMajesticInterface=@Majestic WHERE VenueID=@VenueID", cn);
                cmd.Parameters.Add("@Survey", SqlDbType.Bit).Value = pSurveyInterfaceActive;
                cmd.Parameters.Add("@Majestic", SqlDbType.Bit).Value = pMajesticActive;
                cmd.Parameters.Add("@VenueID", SqlDbType.Int).Value = mVenueID;
                cn.Open();
                cmd.ExecuteNonQuery();
            }
        }
    }
}
