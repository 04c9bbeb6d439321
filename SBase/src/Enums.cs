namespace SBase
{
    /// <summary>
    /// The reservation status codes (SdReservations.ReservationStatusID) that the server's
    /// group logic compares and writes: 1 confirmed and due in, 2 checked in (in house),
    /// 3 checked out; a stay-over and a cancelled reservation have codes of their own beyond
    /// the six lookup statuses 0-5.
    /// </summary>
    public static class enumReservationStatus
    {
        public const int DueInCode = 1;
        public const int CheckedInCode = 2;
        public const int CheckedOutCode = 3;
        public const int StayoverCode = 6;
        public const int CancelledResCode = 7;
    }

    public static class Constant
    {
        /// <summary>The program's name, the caption of its messages.</summary>
        public const string DefaultLordaliaName = "Lordalia";
    }
}
