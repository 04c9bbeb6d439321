// Operations of the client contract that ShCRSInterface (the central reservation sync) calls.
namespace JalvaVel.LordaliaWCF {
    
    public partial interface ISelreDor {
        
        [System.ServiceModel.OperationContractAttribute()]
        bool SaveMonthRates(ref SdhMonthRates pMonthRates, bool pIsAccom, int pProductID, bool pIsLinkedRateExtras, bool pDeleteAll);
    }
}
