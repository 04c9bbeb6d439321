using System;

namespace BelraBex
{
    /// <summary>
    /// A provisional reservation that is due for an auto-cancel warning or cancellation.
    /// </summary>
    public struct AutoCancelReservationStruct
    {
        public int ReservationID;
        public int GroupReservationID;
        public bool HasPayments;
        public bool IsInvoiced;
        public string GuestFirstName;
        public string GuestLastName;
        public DateTime DateArrival;
        public DateTime DateDeparture;
        public decimal DepositAmount;
        public DateTime AutoCancelDate;
    }
}
