using System;
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// One Booking.com promotion of a channel property, as the central reservation web service
    /// stores it. ChannelManagement passes promotions between the service and the client whole:
    /// the service's fields (LANREVO.BDCPromotion.Values) travel unchanged.
    /// </summary>
    [Serializable]
    public class BDCPromotion
    {
        public Dictionary<string, object> Values = new Dictionary<string, object>();

        public static BDCPromotion Map(LANREVO.BDCPromotion pPromotion)
        {
            return new BDCPromotion { Values = new Dictionary<string, object>(pPromotion.Values) };
        }

        public static LANREVO.BDCPromotion Map(BDCPromotion pPromotion)
        {
            return new LANREVO.BDCPromotion { Values = new Dictionary<string, object>(pPromotion.Values) };
        }
    }
}
