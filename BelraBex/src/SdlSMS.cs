namespace BelraBex.SHD
{
    /// <summary>
    /// Records each SMS the venue sends with the support desk, which counts the venue's SMS use.
    /// </summary>
    public class SdlSMS
    {
        public static bool Save(string pMessage, int pActiveUserID, string pName, string pNumber)
        {
            return new PMS2SHD().SaveSMS(SdlCache.ActiveVenue.VenueID, pMessage, pActiveUserID, pName, pNumber);
        }
    }
}
