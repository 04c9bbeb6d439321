using System;

namespace LANREVO
{
    /// <summary>
    /// An attraction near a venue as the web service stores it. BelraBex.SdlAttractions maps to
    /// and from it and sends it binary-serialized, so it stays [Serializable].
    /// </summary>
    [Serializable()]
    public class SdlAttractions
    {
        public int AttractionID { get; set; }
        public int VenueID { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public decimal Distance { get; set; }
        public string DistanceUnit { get; set; }
        public bool IsActive { get; set; }
    }
}
