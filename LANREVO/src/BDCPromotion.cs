using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LANREVO
{
    /// <summary>
    /// A Booking.com promotion of a channel property, as the central reservation web service
    /// stores it. BelraBex.BDCPromotion maps to and from it; it is sent binary-serialized, so it stays
    /// [Serializable]. The service's fields of a promotion are kept as the
    /// service sends them (name and value) and written back unchanged.
    /// </summary>
    [Serializable()]
    public class BDCPromotion : ISerializable
    {
        public Dictionary<string, object> Values { get; set; } = new Dictionary<string, object>();

        public BDCPromotion()
        {
        }

        protected BDCPromotion(SerializationInfo pInfo, StreamingContext pContext)
        {
            foreach (SerializationEntry lEntry in pInfo)
                Values[lEntry.Name] = lEntry.Value;
        }

        public void GetObjectData(SerializationInfo pInfo, StreamingContext pContext)
        {
            foreach (KeyValuePair<string, object> lValue in Values)
                pInfo.AddValue(lValue.Key, lValue.Value);
        }
    }
}
