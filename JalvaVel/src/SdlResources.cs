using System.Collections.Generic;

namespace JalvaVel
{
    /// <summary>
    /// The client's message texts, looked up by key. A key that is not held is returned as it is.
    /// </summary>
    public class SdlResources
    {
        private static readonly Dictionary<string, string> mTexts = new Dictionary<string, string>
        {
            { "appname", "Lordalia" },
            { "strCashupNow", "Do you want to cash up now?" },
            { "strConsolidateRep", "This is a consolidated cash up. Do you want the consolidated report?" },
            { "strErrCashup", "The cash up could not be done." },
            { "strErrSpecDesc", "Please specify a description." },
            { "strErrSpecName", "Please specify a name." },
            { "strOutsCashup", "There are transactions that have not been cashed up." },
            { "strSummariseRep", "Do you want a summarised report?" },
        };

        public static string getValue(string pKey)
        {
            string lText;
            if (pKey != null && mTexts.TryGetValue(pKey, out lText))
                return lText;
            return pKey;
        }
    }
}
