using System;
using static JalvaVel.LordaliaWCF.Enums;

namespace SlRemoting
{
    /// <summary>
    /// A workstation as it connects to the server's "ConnectionService": its ID, the program it
    /// runs and the poll information the server keeps for it.
    /// </summary>
    [Serializable]
    public struct kWorkstationInfo
    {
        public Guid mID;
        public ShAppTypes mAppType;
        public kPollingInfo mPollInfo;
    }
}
