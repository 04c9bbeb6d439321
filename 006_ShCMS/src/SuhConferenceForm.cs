using System;
using System.Data;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace ShCMS
{
    /// <summary>
    /// A conference booking. A new one (ID -1) is made on the date given, with the conference
    /// bookings of that day listed so that the free venues show; a saved one lists its group's
    /// reservations.
    /// </summary>
    public class SuhConferenceForm : ReservationEditForm
    {
        private readonly int mConfID;
        private readonly DateTime mDate;

        public SuhConferenceForm(int pConfID, DateTime pDate) : base("Conference {0}")
        {
            mConfID = pConfID;
            mDate = pDate.Date;
        }

        protected override SdhReservation LoadReservation()
        {
            if (mConfID > 0)
                return SdlDB.DBServer.LoadReservation1(mConfID);
            SdhReservation lConf = SdlDB.DBServer.LoadReservation();
            lConf.IsConference = true;
            lConf.DateArrival = mDate;
            lConf.DateDeparture = mDate;
            return lConf;
        }

        protected override bool IsBookable(SdhProduct pProduct)
        {
            return SdlCache.IsConference(pProduct.ProductID);
        }

        protected override DataTable GetRecords()
        {
            if (Reservation.ReservationID > 0)
                return ReservationTable(SdlDB.DBServer.GetGroupReservations(Reservation.GroupReservationFolio > 0 ? Reservation.GroupReservationFolio : Reservation.ReservationID));
            return RecordsForm.Query("SELECT " + RecordsForm.ReservationColumns + " FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.IsConference=@Yes AND R.IsActive=@Yes AND R.DateArrival<@EndDate AND R.DateDepart>=@StartDate ORDER BY R.DateArrival",
                "@Yes", true, "@StartDate", mDate, "@EndDate", mDate.AddDays(1));
        }
    }
}
