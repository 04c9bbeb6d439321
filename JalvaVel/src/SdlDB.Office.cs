namespace JalvaVel
{
    public partial class SdlDB
    {
        /// <summary>
        /// A quoted SQL text literal, its quotes doubled. An empty or null text gives NULL when
        /// pMayNull is set.
        /// </summary>
        public static string SQLString(string pValue, bool pMayNull)
        {
            return pMayNull && string.IsNullOrEmpty(pValue) ? "NULL" : SQLString(pValue);
        }
    }
}
