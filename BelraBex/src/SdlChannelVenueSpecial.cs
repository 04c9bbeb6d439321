/*
 * Holds one special that a venue offers on a channel as a serialisable class, with Map copying it
 * field by field from the LANREVO type of the same name.
 */
using System;

namespace BelraBex
{
    /// <summary>
    /// One special (package, discount, voucher ...) that a venue offers on a booking channel.
    /// </summary>
    [Serializable]
    public class SdlChannelVenueSpecial
    {
        public int ChannelVenueSpecialID { get; set; }
        public int VenueID { get; set; }
        public int ChannelID { get; set; }
        public int SpecialID { get; set; }
        public string Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Value1 and Value2 are untyped; whatever the source holds is stored as is.
        /// </summary>
        public object Value1 { get; set; }
        public object Value2 { get; set; }
        public string Voucher { get; set; }
        public int RateNameID { get; set; }

        public static SdlChannelVenueSpecial Map(LANREVO.SdlChannelVenueSpecial pSpecial)
        {
            // Builds a new instance on each call. Reference values such as Value1, Value2 and the
            // strings are shared with the source rather than cloned, so changes to a mutable
            // object there show in the copy.
            SdlChannelVenueSpecial lRetVal = new SdlChannelVenueSpecial
            {
                ChannelVenueSpecialID = pSpecial.ChannelVenueSpecialID,
                VenueID = pSpecial.VenueID,
                ChannelID = pSpecial.ChannelID,
                SpecialID = pSpecial.SpecialID,
                Description = pSpecial.Description,
                StartDate = pSpecial.StartDate,
                EndDate = pSpecial.EndDate,
                Value1 = pSpecial.Value1,
                Value2 = pSpecial.Value2,
                Voucher = pSpecial.Voucher,
                RateNameID = pSpecial.RateNameID
            };
            return lRetVal;
        }
    }
}
