namespace ShCRSInterface
{
    /// <summary>
    /// The guest online account side of the central reservation interface, as the server window
    /// hooks it: it tells the window what it does and when the reservation calendars must be
    /// drawn again.
    /// </summary>
    public class GuestOnlineAccount
    {
        public delegate bool delReservationsCalendarRedraw(bool products, bool bookings);
        public static event delReservationsCalendarRedraw evReservationsCalendarRedraw;

        public delegate void delShowTextMessage(string message);
        public static event delShowTextMessage evShowTextMessage;
    }
}
