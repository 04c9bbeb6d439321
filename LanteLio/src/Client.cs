using System;

namespace LanteLio
{
    /// <summary>A client (venue) of the support desk.</summary>
    public class Client
    {
        /// <summary>The newest backup file a client has sent in; MinValue when there is none.</summary>
        [Serializable]
        public class ClientBackupDetails
        {
            public DateTime LastWriteTime { get; set; }
        }
    }

    /// <summary>A venue's serial: which applications it may run.</summary>
    public static class SdlSerial
    {
        /// <summary>A venue without a serial runs no application.</summary>
        public const int defaultApps = 0;
    }
}
