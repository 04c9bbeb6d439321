// Forwarding of the operations in ISelreDor.GoodsReceive.cs.
namespace JalvaVel.LordaliaWCF {
    
    public partial class SelreDorClient {
        
        public bool SaveGoodsOnHand(GoodsOnHand pGoodsOnHand, int pOldNumUnits) {
            return base.Channel.SaveGoodsOnHand(pGoodsOnHand, pOldNumUnits);
        }
    }
}
