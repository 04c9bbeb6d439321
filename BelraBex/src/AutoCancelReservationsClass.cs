using System;

namespace BelraBex
{
    /// <summary>
    /// The auto-cancel settings (the single row of the AutoCancelReservations table): when a
    /// provisional reservation is warned and when it is cancelled, and by which channels.
    /// </summary>
    [Serializable]
    public class AutoCancelReservationsClass
    {
        public int AutoCancelID { get; set; }
        /// <summary>Days are counted from the date created instead of to the arrival date.</summary>
        public bool ByCreatedDate { get; set; }
        public string WarningSubject { get; set; }
        public string WarningMessage { get; set; }
        public int WarningDays { get; set; }
        public bool WarningEmail { get; set; }
        public bool WarningSMS { get; set; }
        public string CancelSubject { get; set; }
        public string CancelMessage { get; set; }
        public int CancelDays { get; set; }
        public bool CancelEmail { get; set; }
        public bool CancelSMS { get; set; }
    }
}
