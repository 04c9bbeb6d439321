using System;
using System.Data;
using System.Data.SqlClient;
using SBase;

// Work that operations of the SelreDor data service ask of BelraBex.
namespace BelraBex
{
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
