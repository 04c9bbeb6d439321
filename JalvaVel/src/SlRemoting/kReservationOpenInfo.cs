using System;

namespace SlRemoting
{
    /// <summary>A reservation that a workstation has open, so that no other workstation changes it at the same time.</summary>
    [Serializable]
    public struct kReservationOpenInfo
    {
        public Guid mWorkstationID;
        public int mReservationID;
        public string mUserName;
    }
}
