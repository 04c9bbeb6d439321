using System;
using System.Collections.Generic;
using System.ServiceModel;
using BelraBex;

namespace SelreDor {

    // The cash-up management window's operations (012_SharedUtils SuhCashUpManagement), as the
    // Web API serves them (009_WEBHOST WEBController loadCashUpManagement, loadPerUserCashUp).
    public partial interface ISelreDor {

        [OperationContract]
        List<CashupManagement.CashupManagementUsers> loadCashUpManagement(CashupManagement.CashUpManagementData pData);

        [OperationContract]
        List<CashupManagement.ManagementUsersData> loadPerUserCashUp(int pUserID, string pUserDesc, DateTime pDate, List<int> pUsers);
    }
}
