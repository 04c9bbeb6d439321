using JalvaVel.LordaliaWCF;

namespace ZenviDex
{
    /// <summary>
    /// The program editions the report centre tells apart, in the app type that SdlDB.CurrentApp
    /// holds. No app type of this build is the Haven edition, so no running app matches it.
    /// </summary>
    public static class FennolioGeneric
    {
        public static class apps
        {
            public const Enums.ShAppTypes App_SuH_Lordalia_Haven_Edition = (Enums.ShAppTypes)(-1);
        }
    }
}
