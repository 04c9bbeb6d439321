// Forwarding of the operations in ISelreDor.CRS.cs.
namespace JalvaVel.LordaliaWCF {
    
    public partial class SelreDorClient {
        
        public bool SaveMonthRates(ref SdhMonthRates pMonthRates, bool pIsAccom, int pProductID, bool pIsLinkedRateExtras, bool pDeleteAll) {
            return base.Channel.SaveMonthRates(ref pMonthRates, pIsAccom, pProductID, pIsLinkedRateExtras, pDeleteAll);
        }
        
        // The CRS sync passes the note by reference; it is the same SaveNote operation.
        public bool SaveNote(ref SdlNote pNote, int pActiveUserID) {
            return this.SaveNote(pNote, pActiveUserID);
        }
    }
}
