using System;
using System.Collections;

namespace LANREVO
{
    /// <summary>
    /// A venue's restaurant as the central reservation web service stores it. BelraBex.SdlRestaurant
    /// maps to and from it and sends it binary-serialized, so it stays [Serializable].
    /// </summary>
    [Serializable()]
    public class SdlRestaurant
    {
        public int RestaurantID { get; set; }
        public int VenueID { get; set; }
        public int ChannelPropertyID { get; set; }
        public string Name { get; set; }
        public bool OffersBreakfast { get; set; }
        public bool OffersDinner { get; set; }
        public ArrayList CuisinesProvided { get; set; }
        public string MonHoursFrom { get; set; }
        public string MonHoursTo { get; set; }
        public string TueHoursFrom { get; set; }
        public string TueHoursTo { get; set; }
        public string WedHoursFrom { get; set; }
        public string WedHoursTo { get; set; }
        public string ThurHoursFrom { get; set; }
        public string ThurHoursTo { get; set; }
        public string FriHoursFrom { get; set; }
        public string FriHoursTo { get; set; }
        public string SatHoursFrom { get; set; }
        public string SatHoursTo { get; set; }
        public string SunHoursFrom { get; set; }
        public string SunHoursTo { get; set; }
    }
}
