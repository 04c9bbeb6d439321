using System;

namespace LANREVO
{
    /// <summary>
    /// A category of extra products on a venue's web channel, as the central reservation web service
    /// stores it. BelraBex uploads it binary-serialized, so it stays [Serializable].
    /// </summary>
    [Serializable()]
    public class SdlProductType
    {
        public int VenueID { get; set; }
        public int ChannelID { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        public bool Levy1Applied { get; set; }
        public bool Levy2Applied { get; set; }
        public bool Taxed { get; set; }
    }
}
