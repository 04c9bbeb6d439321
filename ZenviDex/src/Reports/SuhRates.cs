namespace ZenviDex
{
    /// <summary>
    /// The rates agreed with agents (SdlAgentRates): rate, commission and whether it is deducted.
    /// </summary>
    public class SuhRates : ReportGridForm
    {
        public enum repType { agentRates }

        public SuhRates(repType pRepType) : base("Agent Rates")
        {
        }

        protected override string GetSql()
        {
            return "SELECT " + AccountName("G.AccountID") + " AS Agent,(SELECT N.Name FROM SdlRateNames N (NOLOCK) WHERE N.RateNameID=G.RateNameID) AS Rate," +
                "G.Commission,G.CommDeducted,G.IsDefaultRate FROM SdlAgentRates G (NOLOCK) ORDER BY Agent,Rate";
        }
    }
}
