/*
 * Converts channel property rate records in both directions between this namespace's
 * ChannelPropertyRates and the LANREVO class of the same name. Venue, channel, rate name, rate
 * name ID and channel property ID are copied one to one.
 */
namespace BelraBex
{
    public class ChannelPropertyRates
    {
        public int VenueID { get; set; }
        public int ChannelID { get; set; }

        public string RateName { get; set; }
        public int RateNameID { get; set; }

        public int ChannelPropertyID { get; set; }

        /// <summary>
        /// The two Map overloads differ only by parameter type, so the argument's type picks the
        /// direction of the copy.
        /// </summary>
        public static ChannelPropertyRates Map(LANREVO.ChannelPropertyRates pChannelPropertyRates)
        {
            return new ChannelPropertyRates
            {
                ChannelID = pChannelPropertyRates.ChannelID,
                ChannelPropertyID = pChannelPropertyRates.ChannelPropertyID,
                RateName = pChannelPropertyRates.RateName,
                RateNameID = pChannelPropertyRates.RateNameID,
                VenueID = pChannelPropertyRates.VenueID

            };
        }

        /// <summary>
        /// A null argument throws NullReferenceException on the first property read.
        /// </summary>
        public static LANREVO.ChannelPropertyRates Map(ChannelPropertyRates pChannelPropertyRates)
        {
            return new LANREVO.ChannelPropertyRates
            {
                ChannelID = pChannelPropertyRates.ChannelID,
                ChannelPropertyID = pChannelPropertyRates.ChannelPropertyID,
                RateName = pChannelPropertyRates.RateName,
                RateNameID = pChannelPropertyRates.RateNameID,
                VenueID = pChannelPropertyRates.VenueID
            };
        }
    }
}
