/*
 * Passes cash-up management requests to the static CashupManagement methods, calling
 * BypassCrossDomain first and turning any ApplicationException into a FaultException whose reason
 * is the exception message and whose code is "Sender".
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using BelraBex;

namespace SelreDor {

    public partial class SelreDor {

        public List<CashupManagement.CashupManagementUsers> loadCashUpManagement(CashupManagement.CashUpManagementData pData) {
            try {
                BypassCrossDomain();
                return CashupManagement.loadCashUpManagement(pData);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Adds nothing to the arguments: pUserID, pUserDesc, pDate and pUsers reach
        /// CashupManagement.loadPerUserCashUp as given, and its list is returned as is.
        /// </summary>
        public List<CashupManagement.ManagementUsersData> loadPerUserCashUp(int pUserID, string pUserDesc, DateTime pDate, List<int> pUsers) {
            try {
                BypassCrossDomain();
                return CashupManagement.loadPerUserCashUp(pUserID, pUserDesc, pDate, pUsers);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }
    }
}
