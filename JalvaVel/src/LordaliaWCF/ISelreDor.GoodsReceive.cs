// Operations of the client contract that the goods-received form of WelroVex calls.
namespace JalvaVel.LordaliaWCF {
    
    public partial interface ISelreDor {
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveGoodsOnHand(GoodsOnHand pGoodsOnHand, int pOldNumUnits);
    }
}
