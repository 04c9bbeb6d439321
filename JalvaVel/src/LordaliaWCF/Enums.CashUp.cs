namespace JalvaVel.LordaliaWCF
{
    /// <summary>The cash-up window's names (SharedUtils SuhCashUp); none is sent on the wire.</summary>
    public partial class Enums
    {
        /// <summary>
        /// The licensed programs the cash-up asks about and tells apart, under the ShAppTypes of the
        /// same meaning: reservations, conferences, the point of sale and the web.
        /// </summary>
        public static class AppTypes
        {
            public const ShAppTypes MSTR = ShAppTypes.RES;
            public const ShAppTypes MSHS = ShAppTypes.CMS;
            public const ShAppTypes MSPOS = ShAppTypes.POS;
            public const ShAppTypes MSWEB = ShAppTypes.WEB;
        }

        /// <summary>
        /// Security IDs of the cash-up. CashupFull (cashing up other users) is the server's 301
        /// (BelraBex Cashup). The others follow the known IDs (the highest is
        /// 1000, then SdlCache.ActionIDCodes), so each grants nothing that another ID grants.
        /// </summary>
        public static class UserAccess
        {
            public const int CashupFull = 301;
            public const int SuhCashUp = 1002;
            public const int SuhCashUp_POS = 1003;
            public const int CashupManagement = 1004;
        }
    }
}
