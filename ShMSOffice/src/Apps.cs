using static JalvaVel.LordaliaWCF.Enums;

namespace ShMSOffice
{
    /// <summary>
    /// The office documents' names for the programs that print them. WEDDING is the conference and
    /// events program (CMS), whose documents use the conference transaction layout.
    /// </summary>
    public static class Apps
    {
        public const ShAppTypes WEDDING = ShAppTypes.CMS;
    }
}
