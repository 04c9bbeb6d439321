using System;

namespace SlRemoting
{
    /// <summary>
    /// What the server hands a workstation on each poll of its "ConnectionService": the changes
    /// since the last poll, a message, and whether the workstation must stop polling or running.
    /// The server keeps one per workstation and sends a copy.
    /// </summary>
    [Serializable]
    public struct kPollingInfo
    {
        public int mPollCount;
        public bool mProductsChanged;
        public bool mBookingsChanged;
        public bool mStopExecuting;
        public bool mStopPolling;
        public string mStopReason;
        public string mSrvMessage;
        public string mRunApplication;
        public DateTime mLastPolled;
        public bool mInterfacePOSactive;
        public string mInterfacePOSerror;
        public bool mInterfaceTELactive;
        public string mInterfaceTELerror;
        public bool mInterfaceWEBactive;
        public string mInterfaceWEBerror;

        /// <summary>Clears the notices that a poll has handed on, so that each reaches the workstation once.</summary>
        public void initialise()
        {
            mProductsChanged = false;
            mBookingsChanged = false;
            mSrvMessage = "";
            mRunApplication = "";
        }
    }
}
