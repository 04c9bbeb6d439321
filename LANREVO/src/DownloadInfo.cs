using System;

namespace LANREVO
{
    /// <summary>
    /// One reservation as the central system hands it to the property: the reservation with its
    /// guests, its transactions, and the website rate to use when it names none.
    /// </summary>
    [Serializable]
    public class DownloadInfo
    {
        public SdlReservation Reservation;
        public SdlTransaction[] Transactions;
        public int RateNameID;
    }
}
