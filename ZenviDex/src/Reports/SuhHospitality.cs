namespace ZenviDex
{
    /// <summary>
    /// Guests in house during the chosen range, with the special requests on their contact.
    /// </summary>
    public class SuhHospitality : ReportGridForm
    {
        public SuhHospitality() : base("Hospitality")
        {
        }

        protected override string GetSql()
        {
            return "SELECT " + ReservationColumns + ",(SELECT C.Comment FROM " + Contacts + " C (NOLOCK) WHERE C.ContactID=R.ContactID) AS Requests " +
                "FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.IsActive=@Yes AND R.IsConference=@No AND R.DateArrival <= @EndDate AND R.DateDepart > @StartDate ORDER BY Room";
        }
    }
}
