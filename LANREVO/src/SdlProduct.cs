using System;
using System.Collections.Generic;

namespace LANREVO
{
    /// <summary>
    /// An extra product a venue sells on the web, as the central reservation web service stores
    /// it. BelraBex uploads and reads it binary-serialized, so it stays [Serializable].
    /// </summary>
    [Serializable()]
    public class SdlProduct
    {
        public int ProductID { get; set; }
        public int PMSProductID { get; set; }
        public int VenueID { get; set; }
        public int ChannelID { get; set; }
        public int ProductTypeID { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public decimal Price { get; set; }
        public int MaxQuantity { get; set; }
        public bool DisplayOnWeb { get; set; }
        public List<int> ImagesLoaded { get; set; }
    }
}
