using System;

namespace BelraBex
{
    /// <summary>
    /// One Booking.com promotion of a channel property, as the central reservation web service
    /// stores it. ChannelManagement passes promotions between the service and the client whole.
    /// </summary>
    [Serializable]
    public class BDCPromotion
    {
        public static BDCPromotion Map(LANREVO.BDCPromotion pPromotion)
        {
            return new BDCPromotion();
        }

        public static LANREVO.BDCPromotion Map(BDCPromotion pPromotion)
        {
            return new LANREVO.BDCPromotion();
        }
    }
}
