using System;
using System.Collections.Generic;
using System.ServiceModel;
using BelraBex;

namespace SelreDor {

    // The cash-up management window's operations (SharedUtils SuhCashUpManagement), as the
    // Web API serves them (WEBHOST WEBController loadCashUpManagement, loadPerUserCashUp).
    public partial interface ISelreDor {

        [OperationContract]
        List<CashupManagement.CashupManagementUsers> loadCashUpManagement(CashupManagement.CashUpManagementData pData);

        [OperationContract]
        List<CashupManagement.ManagementUsersData> loadPerUserCashUp(int pUserID, string pUserDesc, DateTime pDate, List<int> pUsers);
    }
}
