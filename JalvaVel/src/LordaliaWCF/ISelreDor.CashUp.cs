// Operations of the client contract that the cash-up management window of SharedUtils calls.
namespace JalvaVel.LordaliaWCF {
    
    public partial interface ISelreDor {
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<CashupManagementCashupManagementUsers> loadCashUpManagement(CashupManagementCashUpManagementData pData);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<CashupManagementManagementUsersData> loadPerUserCashUp(int pUserID, string pUserDesc, System.DateTime pDate, System.Collections.Generic.List<int> pUsers);
    }
}
