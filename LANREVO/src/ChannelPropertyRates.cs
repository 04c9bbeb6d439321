using System;

namespace LANREVO
{
    /// <summary>
    /// A named rate linked to a channel property, as the central reservation web service stores it.
    /// BelraBex.ChannelPropertyRates maps to and from it.
    /// </summary>
    [Serializable()]
    public class ChannelPropertyRates
    {
        public int VenueID { get; set; }
        public int ChannelID { get; set; }
        public string RateName { get; set; }
        public int RateNameID { get; set; }
        public int ChannelPropertyID { get; set; }
    }
}
