// Forwarding of the operations in ISelreDor.CRS.cs.
namespace JalvaVel.LordaliaWCF {
    
    public partial class SelreDorClient {
        
        public bool SaveMonthRates(ref SdhMonthRates pMonthRates, bool pIsAccom, int pProductID, bool pIsLinkedRateExtras, bool pDeleteAll) {
            return base.Channel.SaveMonthRates(ref pMonthRates, pIsAccom, pProductID, pIsLinkedRateExtras, pDeleteAll);
        }
    }
}
