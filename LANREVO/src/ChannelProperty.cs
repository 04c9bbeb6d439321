/*
 * Carries one venue's listing on one channel as plain get/set properties with no checks or logic,
 * so every rule about what a value may hold lives with the code that fills or reads it. Binary
 * serialization stores each property's backing field by name, so renaming, removing or retyping a
 * property breaks the exchange with the other end until both sides change together.
 */
using System;
using System.Collections.Generic;

namespace LANREVO
{
    /// <summary>
    /// A venue's property details on a booking channel, as the central reservation web service stores
    /// them. BelraBex.ChannelProperty maps to and from it; it is sent binary-serialized, so it stays
    /// [Serializable].
    /// </summary>
    [Serializable()]
    public class ChannelProperty
    {
        /// <summary>
        /// Admin contact of the property on this channel; all five parts are free text and stay
        /// null unless the mapping sets them.
        /// </summary>
        public string AdminCell { get; set; }
        public string AdminEmail { get; set; }
        public string AdminFirstname { get; set; }
        public string AdminLastname { get; set; }
        public string AdminTell { get; set; }
        public string AirportCode { get; set; }
        public string AirportName { get; set; }
        public string Attractions { get; set; }
        public decimal BreakfastPrice { get; set; }
        public bool CAPIAuthorised { get; set; }
        public int ChannelID { get; set; }
        public int ChannelPropertyID { get; set; }
        public string ChildPolicy { get; set; }
        public string ChildPolicy2 { get; set; }
        public string Directions { get; set; }
        public string DistFromAirport { get; set; }
        public string EventsActivities { get; set; }
        /// <summary>
        /// FacilitiesProvided and Rates have no initializer, so on a new instance they are null,
        /// not empty, and a reader must check before iterating.
        /// </summary>
        public List<string> FacilitiesProvided { get; set; }
        public bool GuestIdentification { get; set; }
        public bool HasRestaurant { get; set; }
        public string HotelCode { get; set; }
        public bool InformArrivalTime { get; set; }
        public string JourneyTime { get; set; }
        public string LanguagesSpoken { get; set; }
        /// <summary>
        /// Unset coordinates read as 0.0, which is a real point on the map, so a zero pair cannot
        /// be told apart from a venue actually placed there.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public bool PayBeforeStay { get; set; }
        public string PetsPolicy { get; set; }
        public string PhysicalAddress { get; set; }
        public string PhysicalCity { get; set; }
        public string PhysicalCode { get; set; }
        public int PhysicalCountryID { get; set; }
        public string PhysicalProv { get; set; }
        public string PostalAddress { get; set; }
        public string PostalCity { get; set; }
        public string PostalCode { get; set; }
        public int PostalCountryID { get; set; }
        public string PostalProv { get; set; }
        public string PropertyName { get; set; }
        public List<ChannelPropertyRates> Rates { get; set; }
        /// <summary>
        /// RenovationFrom and RenovationTo are DateTime values that hold DateTime.MinValue when
        /// never set; they are read together with this flag.
        /// </summary>
        public bool Renovation { get; set; }
        public DateTime RenovationFrom { get; set; }
        public DateTime RenovationTo { get; set; }
        public int Rooms { get; set; }
        /// <summary>
        /// The amount, collection and return fields below describe the one deposit this flag
        /// switches on; nothing here clears them when the flag is false.
        /// </summary>
        public bool SecurityDeposit { get; set; }
        public decimal SecurityDepositAmount { get; set; }
        public string SecurityDepositCollectMethod { get; set; }
        public int SecurityDepositCollectNumDays { get; set; }
        public string SecurityDepositCollectWhen { get; set; }
        public string SecurityDepositReturnMethod { get; set; }
        public string SecurityDepositReturnWhen { get; set; }
        public int StarGrading { get; set; }
        public bool TattooRestriction { get; set; }
        public string TimeArrive { get; set; }
        public string TimeDepart { get; set; }
        public bool TransportArranged { get; set; }
        public decimal TransportPrice { get; set; }
        public string TransportType { get; set; }
        public int VenueID { get; set; }
        public string VenueType { get; set; }
        public string WebDescriptionShort { get; set; }
    }
}
