/*
 * Converts one opportunity record between the LANREVO.BDCOpportunity type and this program's own
 * serializable copy of it. The two static Map overloads mirror each other and assign the same
 * thirteen properties one to one, so mapping a record one way and back gives the same values. A
 * property added here has to be added to both initializers, or it is left at its default when a
 * record is mapped across.
 */
using System;

namespace BelraBex
{
    /// <summary>
    /// One Booking.com opportunity (a suggested improvement) for a channel property.
    /// </summary>
    [Serializable]
    public class BDCOpportunity
    {
        public string Action { get; set; }
        public string CTA { get; set; }
        public string Category { get; set; }
        public int ChannelPropertyID { get; set; }
        public string Description { get; set; }
        public string DestinationAPI { get; set; }
        /// <summary>
        /// Both Map overloads assign this array itself rather than copying its bytes, so the source
        /// and the result refer to one array.
        /// </summary>
        public byte[] Image { get; set; }
        public string Implementation { get; set; }
        public string Instructions { get; set; }
        public string OpportunityID { get; set; }
        public string Title { get; set; }
        public string URL { get; set; }
        public int VenueID { get; set; }

        /// <summary>
        /// Overload resolution picks this one when the argument's type is LANREVO.BDCOpportunity. A
        /// null argument throws NullReferenceException at the first property read.
        /// </summary>
        public static BDCOpportunity Map(LANREVO.BDCOpportunity pOpportunity)
        {
            BDCOpportunity lRetVal = new BDCOpportunity
            {
                Action = pOpportunity.Action,
                CTA = pOpportunity.CTA,
                Category = pOpportunity.Category,
                ChannelPropertyID = pOpportunity.ChannelPropertyID,
                Description = pOpportunity.Description,
                DestinationAPI = pOpportunity.DestinationAPI,
                Image = pOpportunity.Image,
                Implementation = pOpportunity.Implementation,
                Instructions = pOpportunity.Instructions,
                OpportunityID = pOpportunity.OpportunityID,
                Title = pOpportunity.Title,
                URL = pOpportunity.URL,
                VenueID = pOpportunity.VenueID
            };
            return lRetVal;
        }

        /// <summary>
        /// Works in the other direction from the first Map: it fills a new LANREVO.BDCOpportunity
        /// from the local object with the same thirteen assignments.
        /// </summary>
        public static LANREVO.BDCOpportunity Map(BDCOpportunity pOpportunity)
        {
            LANREVO.BDCOpportunity lRetVal = new LANREVO.BDCOpportunity
            {
                Action = pOpportunity.Action,
                CTA = pOpportunity.CTA,
                Category = pOpportunity.Category,
                ChannelPropertyID = pOpportunity.ChannelPropertyID,
                Description = pOpportunity.Description,
                DestinationAPI = pOpportunity.DestinationAPI,
                Image = pOpportunity.Image,
                Implementation = pOpportunity.Implementation,
                Instructions = pOpportunity.Instructions,
                OpportunityID = pOpportunity.OpportunityID,
                Title = pOpportunity.Title,
                URL = pOpportunity.URL,
                VenueID = pOpportunity.VenueID
            };
            return lRetVal;
        }
    }
}
