// Operations of the client contract that the client core's caches call.
namespace JalvaVel.LordaliaWCF {
    
    public partial interface ISelreDor {
        
        [System.ServiceModel.OperationContractAttribute()]
        SdlBankTerminals.BankTerminalInfo[] getBankTerminals();
    }
}
