// Forwarding of the operations in ISelreDor.Libraries.cs.
namespace JalvaVel.LordaliaWCF {
    
    public partial class SelreDorClient {
        
        public SdlBankTerminals.BankTerminalInfo[] getBankTerminals() {
            return base.Channel.getBankTerminals();
        }
    }
}
