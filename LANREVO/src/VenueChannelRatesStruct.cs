/*
 * Serializable record naming one rate for a venue and channel by ID, name and code.
 */
using System;

namespace LANREVO
{
    [Serializable]
    public struct VenueChannelRatesStruct
    {
        public int ChannelID;
        public int VenueID;
        public String RateName;
        public int RateNameID;
        public String RateCode;
    }
}
