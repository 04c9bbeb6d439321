/*
 * Bundles a channel, its venue-channel link and product IDs; struct copies share ProductIDs.
 */
using System;
using System.Collections.Generic;

namespace LANREVO
{
    [Serializable]
    public struct VenueChannelInfo
    {
        public SdlChannel mChannel;
        public SdlVenueChannel mVenueChannel;
        public List<int> ProductIDs;
    }
}
