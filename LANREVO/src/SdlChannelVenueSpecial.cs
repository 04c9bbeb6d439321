using System;

namespace LANREVO
{
    /// <summary>
    /// A venue's special on a booking channel, as the central reservation web service stores it.
    /// BelraBex.SdlChannelVenueSpecial maps from it; it is sent binary-serialized, so it stays
    /// [Serializable].
    /// </summary>
    [Serializable()]
    public class SdlChannelVenueSpecial
    {
        public int ChannelVenueSpecialID { get; set; }
        public int VenueID { get; set; }
        public int ChannelID { get; set; }
        public int SpecialID { get; set; }
        public string Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public object Value1 { get; set; }
        public object Value2 { get; set; }
        public string Voucher { get; set; }
        public int RateNameID { get; set; }
    }
}
