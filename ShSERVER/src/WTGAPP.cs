using static JalvaVel.LordaliaWCF.Enums;

namespace ShSERVER
{
    /// <summary>The licensed applications the server asks MayExecuteApp about (their application type numbers).</summary>
    public static class WTGAPP
    {
        public const int WEBSERVICEACCESS = (int)ShAppTypes.SMS;
        public const int GOAONLINEACCOUNT = (int)ShAppTypes.GOA;
        public const int EGUEST = (int)ShAppTypes.EGUESS;
    }
}
