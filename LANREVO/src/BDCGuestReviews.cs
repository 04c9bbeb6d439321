/*
 * Holds one guest review as plain public fields, with nested classes for the reply, the reviewer,
 * the scores and the text, so the whole review serializes as a single object graph.
 */
using System;

namespace LANREVO
{
    /// <summary>
    /// A Booking.com guest review of a venue as the web service hands it over, binary-serialized,
    /// together with the venue's reply. BDCOvarallScore carries the property's overall scores.
    /// </summary>
    [Serializable()]
    public class BDCGuestReviews
    {
        public string ReviewID;
        public int VenueID;
        public string HotelCode;
        public string WebResNumber;
        public DateTime CreatedDate;
        /// <summary>
        /// Reply, Reviewer, Scoring and Content are references and are null until they are
        /// assigned.
        /// </summary>
        public BDCReply Reply;
        public BDCReviewer Reviewer;
        public BDCScoring Scoring;
        public BDCContent Content;

        /// <summary>
        /// Every nested class carries its own [Serializable], because binary serialization walks
        /// each referenced object and throws on any type that lacks the attribute.
        /// </summary>
        [Serializable()]
        public class BDCReply
        {
            public string Text;
            public DateTime DateLastChanged;
        }

        [Serializable()]
        public class BDCReviewer
        {
            public string Name;
            public bool IsGenius;
        }

        [Serializable()]
        public class BDCScoring
        {
            /// <summary>
            /// Plain floats, so an unset score reads as 0 rather than as missing.
            /// </summary>
            public float Score;
            public float Value;
            public float Clean;
            public float Facilities;
            public float Location;
            public float Service;
            public float Staff;
            public float Comfort;
        }

        [Serializable()]
        public class BDCContent
        {
            public string Headline;
            public string Positive;
            public string Negative;
        }

        /// <summary>
        /// Wrapping one float in a class gives each overall score a reference that may be null,
        /// unlike the bare floats of BDCScoring.
        /// </summary>
        [Serializable()]
        public class BDCScore
        {
            public float Score;
        }

        [Serializable()]
        public class BDCOvarallScore
        {
            public BDCScore ReviewScore;
            public BDCScore Clean;
            public BDCScore Comfort;
            public BDCScore Location;
            public BDCScore Value;
        }
    }
}
