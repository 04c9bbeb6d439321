// Forwarding of the operations in ISelreDor.CashUp.cs, and the cash-up's other calls
// (SharedUtils SuhCashUp, SuhCashUpManagement).
namespace JalvaVel.LordaliaWCF {
    
    public partial class SelreDorClient {
        
        public System.Collections.Generic.List<CashupManagementCashupManagementUsers> loadCashUpManagement(CashupManagementCashUpManagementData pData) {
            return base.Channel.loadCashUpManagement(pData);
        }
        
        public System.Collections.Generic.List<CashupManagementManagementUsersData> loadPerUserCashUp(int pUserID, string pUserDesc, System.DateTime pDate, System.Collections.Generic.List<int> pUsers) {
            return base.Channel.loadPerUserCashUp(pUserID, pUserDesc, pDate, pUsers);
        }
        
        /// <summary>MayExecuteApp as the cash-up calls it, with the program's ShAppTypes.</summary>
        public bool MayExecuteApp(Enums.ShAppTypes pApp) {
            return MayExecuteApp((int)pApp);
        }
    }
}
