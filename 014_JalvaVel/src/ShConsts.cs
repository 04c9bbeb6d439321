using static JalvaVel.LordaliaWCF.Enums;

namespace JalvaVel
{
    /// <summary>The CRS features a venue may run; each is the application the server licenses for it.</summary>
    public enum ShLordaliaCRS
    {
        AllowGoogleAvailabilities = ShAppTypes.GOA,
        AllowEGuest = ShAppTypes.EGUESS
    }

    /// <summary>The expense types that give a commission or a refund.</summary>
    public enum ShLDefaults
    {
        ExpenseGiveComm = ExpenseTypeConsts.CommissionsPaid,
        ExpenseGiveRefund = ExpenseTypeConsts.Refund
    }

    /// <summary>Security IDs (SxUserAppSecurity.AppSecuretyID) of the maintenance functions.</summary>
    public enum ShMaintenance
    {
        ActiveOut = ReservationStatusConsts.ActiveOut
    }
}
