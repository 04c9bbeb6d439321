/*
 * A plain data holder with four settable properties; the constructor runs Initialise so the
 * strings start empty rather than null and BPayPerc starts at zero.
 */
using System.Data.OleDb;

namespace LanteLio
{
    public class BankingDetails
    {
        public string VenueName { get; set; }
        public string StoreName { get; set; }
        public string CurrencyCode { get; set; }
        public float BPayPerc { get; set; }

        public BankingDetails()
        {
            Initialise();
        }

        public void Initialise()
        {
            VenueName = "";
            StoreName = "";
            CurrencyCode = "";
            BPayPerc = 0;
        }
    }
}
