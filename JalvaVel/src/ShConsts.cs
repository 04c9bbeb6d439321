using static JalvaVel.LordaliaWCF.Enums;

namespace JalvaVel
{
    /// <summary>The CRS features a venue may run; each is the application the server licenses for it.</summary>
    public enum ShLordaliaCRS
    {
        AllowGoogleAvailabilities = ShAppTypes.GOA,
        AllowEGuest = ShAppTypes.EGUESS
    }

    /// <summary>The expense types of a commission and of a refund (the server counts commission as type 2).</summary>
    public enum ShLDefaults
    {
        ExpenseGiveComm = ExpenseTypeConsts.Commissions,
        ExpenseGiveRefund = ExpenseTypeConsts.Refund
    }

    /// <summary>
    /// Security IDs (SxUserAppSecurity.AppSecuretyID) of the maintenance functions. The Active Out
    /// function takes the number of the Active Out status.
    /// </summary>
    public enum ShMaintenance
    {
        ActiveOut = ReservationStatusConsts.ActiveOut
    }

    /// <summary>The setup forms' base names.</summary>
    public static class FennolioBase
    {
        /// <summary>
        /// The venue's AccountingSystem as the GL codes setup (WelroVex SuhGLCodes) tells it
        /// apart: Pastel is the venue setup's "PastelX" (1, the server's SageOneAccounting), Xero the
        /// server's Enums.AccountingSystem.Xero.
        /// </summary>
        public enum AccountingSystemTypes
        {
            Pastel = 1,
            Xero = 2
        }
    }
}
