using System;

namespace LANREVO
{
    /// <summary>
    /// A venue fee policy as the web service stores it. BelraBex.SdlFeePolicies maps to and from
    /// it and sends it binary-serialized, so it stays [Serializable].
    /// </summary>
    [Serializable()]
    public class SdlFeePolicies
    {
        public int VenueID { get; set; }
        public int ChannelPropertyID { get; set; }
        public int Code { get; set; }
        public string Name { get; set; }
        public string ChargeFrequency { get; set; }
        public string Type { get; set; }
        public string Condition { get; set; }
        public decimal Amount { get; set; }
        public string PolicyType { get; set; }
        public string Coverage { get; set; }
        public string Reserve { get; set; }
    }
}
