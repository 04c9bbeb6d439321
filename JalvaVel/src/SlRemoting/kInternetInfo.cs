using System;

namespace SlRemoting
{
    // The internet listing requests of the "ConnectionService" (regions, gradings, sales channels,
    // facilities); the server answers them with nothing, so they carry no members.

    [Serializable]
    public struct kRegionsInfo { }

    [Serializable]
    public struct kGradingInfo { }

    [Serializable]
    public struct kSalesChannelInfo { }

    [Serializable]
    public struct kFacilityInfo { }
}
