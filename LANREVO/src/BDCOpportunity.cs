using System;

namespace LANREVO
{
    /// <summary>
    /// A Booking.com opportunity of a channel property, as the central reservation web service
    /// stores it. BelraBex.BDCOpportunity maps to and from it; it is sent binary-serialized, so it
    /// stays [Serializable].
    /// </summary>
    [Serializable()]
    public class BDCOpportunity
    {
        public string Action { get; set; }
        public string CTA { get; set; }
        public string Category { get; set; }
        public int ChannelPropertyID { get; set; }
        public string Description { get; set; }
        public string DestinationAPI { get; set; }
        public byte[] Image { get; set; }
        public string Implementation { get; set; }
        public string Instructions { get; set; }
        public string OpportunityID { get; set; }
        public string Title { get; set; }
        public string URL { get; set; }
        public int VenueID { get; set; }
    }
}
