using System;

namespace BelraBex
{
    /// <summary>
    /// One report to Booking.com about a reservation (no-show, changed stay, invalid card). It is
    /// binary-serialized and uploaded through PMS2WEB.UploadBookingComReportsNew.
    /// </summary>
    [Serializable]
    public class BComReports
    {
        public string WebResNumber;
        public int ReservationID;
        public int VenueID;
        public Enums.BookingComReportType ReportType;
        public bool WaiveNoShowFees;
        public DateTime NewDateDepart;
        public decimal NewTotal;
    }
}
