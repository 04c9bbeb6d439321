/*
 * Serializable link between a CRS group ID and PMS group ID for one venue.
 */
using System;

namespace LANREVO
{
    [Serializable]
    public struct CRSGroupInfo
    {
        public int CRSGroupID;
        public int PMSGroupID;
        public int VenueID;
    }
}
