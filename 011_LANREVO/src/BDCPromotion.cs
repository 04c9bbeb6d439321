using System;

namespace LANREVO
{
    /// <summary>
    /// A Booking.com promotion of a channel property, as the central reservation web service stores
    /// it. BelraBex.BDCPromotion maps to and from it; it is sent binary-serialized, so it stays
    /// [Serializable].
    /// </summary>
    [Serializable()]
    public class BDCPromotion
    {
    }
}
