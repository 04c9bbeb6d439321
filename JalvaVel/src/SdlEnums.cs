using static JalvaVel.LordaliaWCF.Enums;

// The cash-up management window's names (SharedUtils SuhCashUpManagement).
namespace JalvaVel.SdlEnums
{
    /// <summary>The programs under the ShAppTypes of the same meaning: housekeeping and the restaurant's point of sale.</summary>
    public static class enumApplicationType
    {
        public const ShAppTypes HK = ShAppTypes.CleanService;
        public const ShAppTypes REST = ShAppTypes.POS;
    }

    /// <summary>
    /// Security IDs. The number of receiving revenue follows the known IDs
    /// (LordaliaWCF.Enums.UserAccess), so it grants nothing that another ID grants.
    /// </summary>
    public static class enumSecurityCode
    {
        public const int RevenueReceive = 1005;
    }
}
