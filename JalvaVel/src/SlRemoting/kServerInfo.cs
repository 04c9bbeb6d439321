using System;

namespace SlRemoting
{
    /// <summary>What the server tells a workstation when it connects: the server's machine, start, version and how often to poll (ms).</summary>
    [Serializable]
    public struct kServerInfo
    {
        public string mComputerName;
        public DateTime mStartedDate;
        public int mPollInterval;
        public Version mVersion;
    }
}
