namespace ShWs2Srv
{
    // The main window declares a connection to the server's "ConnectionService"
    // (SlRemoting.cSrvEvents) and its reservations side, but creates neither: both fields stay
    // null and each use of them is guarded or never called. Only the members it calls are here.

    /// <summary>
    /// The workstation's link to the server's "ConnectionService". Polling is stopped while the
    /// workstation itself tells the server of a change, and started again after.
    /// </summary>
    public class cWsConnection
    {
        private static bool mPolling = true;

        public static void startPoll()
        {
            mPolling = true;
        }

        public static void stopPoll()
        {
            mPolling = false;
        }

        public void disconnect()
        {
            stopPoll();
        }
    }

    /// <summary>The reservations side of the server's "ConnectionService".</summary>
    public class cReservations
    {
        /// <summary>Tells the server that the calendars of all workstations must be drawn again.</summary>
        public void calendarRedraw(bool pBookingsChanged, bool pProductsChanged)
        {
        }
    }
}
